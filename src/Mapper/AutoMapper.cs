/*
 * Registers Mapster type mappings that copy request and location objects onto entity types,
 * renaming identifier fields and turning a boolean flag into an integer.
 */
using Mapster;
using RenneVik.Warehouse;
using RenneVik.Warehouse.DataEntity;
using RenneVik.Warehouse.Request;

namespace RenneVik.Warehouse.Mapper
{
    public class AutoMapper: IRegister
    {
        /// <summary>
        /// 配置映射
        /// </summary>
        public void Register(TypeAdapterConfig config)
        {
            //配置映射
            config.ForType<LabelRequest, Concretes>().Map(dest => dest.Id, src => src.MaterialId);
            // True maps to 1 and false maps to 0.
            config.ForType<AddApplyRequest, ApplyList>().Map(dest => dest.AutoPass, src => src.AutoPass ? 1 : 0);
            config.ForType<RealTimeLocation, LocationItem>().Map(dest => dest.Id, src => src.LocationId);
        }
    }
}
