/*
 * Describes one spawn entry: a delay, a unit id and a count, keyed by its string SpawnName rather
 * than an integer. spawnAmount packs the id and count into a UnitAmount, and the table is loaded
 * from SpawnTable.json when the type is first used.
 */
namespace FenbeTia
{
    public class Spawn : TableBaseId<string, Spawn>
    {
        string SpawnName = string.Empty;
        float Delay;
        int MobID;
        int Count;

        public Spawn()
        {
        }

        public string spawnName
        {
            get { return SpawnName; }
        }

        public float spawnDelay
        {
            get { return Delay; }
        }

        public int unitID
        {
            get { return MobID; }
        }

        public int unitAmount
        {
            get { return Count; }
        }

        public UnitAmount spawnAmount
        {
            // A new UnitAmount is built on every read.
            get { return new UnitAmount(unitID, unitAmount); }
        }

        public override string Id
        {
            get { return SpawnName; }
        }

        public static System.Collections.Generic.IDictionary<string, Spawn> Table
        {
            get { return s_table; }
        }

        public static Spawn GetTableData(string argId)
        {
            return GetTableDataInternal(argId);
        }

        static Spawn()
        {
            LoadTable("tables/SpawnTable.json", true);
        }
    }
}
