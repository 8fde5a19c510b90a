/*
 * Checks that starting the host builds the warehouse schema in PostgreSQL: the number of
 * wh_-prefixed tables, a snake_case column name, a sequence-backed id default and the unique index
 * on project and material of the real-time summary. Creating a client is enough to start the host
 * and create the tables.
 */
namespace Warehouse.Tests;

[Collection(nameof(WarehouseCollection))]
public class StartTests(WarehouseFactory factory)
{
    [Fact]
    public void Start_creates_every_entity_table_with_the_naming_convention()
    {
        factory.CreateClient();
        // The backslash escapes the underscore, which LIKE would otherwise treat as a
        // one-character wildcard, so only names that really begin with "wh_" are counted.
        Assert.Equal(46L, factory.Scalar<long>(
            "SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = 'public' AND table_name LIKE 'wh\\_%'"));
        Assert.Equal(1L, factory.Scalar<long>(
            "SELECT COUNT(*) FROM information_schema.columns WHERE table_name = 'wh_out_order' AND column_name = 'apply_user_id'"));
        // A default beginning with nextval( shows that the id column draws its values from a
        // sequence.
        Assert.StartsWith("nextval(", factory.Scalar<string>(
            "SELECT column_default FROM information_schema.columns WHERE table_name = 'wh_material_type' AND column_name = 'id'"));
        // The pattern matches only a unique index whose column list ends with project_id then
        // material_name_list_id, in that order.
        Assert.Equal(1L, factory.Scalar<long>(
            "SELECT COUNT(*) FROM pg_indexes WHERE tablename = 'wh_real_time_summary' AND indexdef LIKE 'CREATE UNIQUE INDEX%(project_id, material_name_list_id)'"));
    }
}
