// A plain stand-in for the part of AutoCAD's managed API that the SIS standard calls, written from its callers.
// It is not AutoCAD: a drawing holds its objects in memory, so that the plug-in's code can run without the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public readonly record struct ObjectId(Database Database, long Handle)
    {
        public bool IsNull => Database == null;
    }

    public class DBObject
    {
        private bool writeEnabled = true;

        public ObjectId ObjectId { get; internal set; }

        public void UpgradeOpen() => writeEnabled = true;

        // The transaction that opened the object has ended.
        internal void Close() => writeEnabled = false;

        protected void AssertWriteEnabled()
        {
            if (!writeEnabled) throw new InvalidOperationException("eNotOpenForWrite");
        }
    }

    // A drawing: its objects by id, and its named dictionaries of records.
    public class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private readonly Dictionary<string, Dictionary<string, ObjectId>> dictionaries = new Dictionary<string, Dictionary<string, ObjectId>>();
        private long nextHandle = 1;

        public Database() => TransactionManager = new TransactionManager(this);

        public TransactionManager TransactionManager { get; }

        public event EventHandler DatabaseToBeDestroyed;

        // The host closes the drawing.
        public void Dispose() => DatabaseToBeDestroyed?.Invoke(this, EventArgs.Empty);

        internal IEnumerable<DBObject> Objects => objects.Values;

        // The object of that id; null for a null id or an object no longer in its drawing.
        internal static DBObject Find(ObjectId id) => !id.IsNull && id.Database.objects.TryGetValue(id.Handle, out DBObject obj) ? obj : null;

        internal Dictionary<string, ObjectId> NamedDictionary(string name)
        {
            if (!dictionaries.TryGetValue(name, out Dictionary<string, ObjectId> records))
            {
                dictionaries.Add(name, records = new Dictionary<string, ObjectId>());
            }
            return records;
        }

        // Puts the object into the drawing under that name in the named dictionary.
        internal ObjectId AddRecord(string dictionary, string name, DBObject obj)
        {
            Add(obj);
            NamedDictionary(dictionary).Add(name, obj.ObjectId);
            return obj.ObjectId;
        }

        internal void Add(DBObject obj)
        {
            if (obj.ObjectId.IsNull)
            {
                obj.ObjectId = new ObjectId(this, nextHandle++);
                objects.Add(obj.ObjectId.Handle, obj);
            }
        }

        internal void Remove(DBObject obj)
        {
            objects.Remove(obj.ObjectId.Handle);
            foreach (Dictionary<string, ObjectId> records in dictionaries.Values)
            {
                foreach (string name in records.Where(r => r.Value == obj.ObjectId).Select(r => r.Key).ToList()) records.Remove(name);
            }
            obj.ObjectId = default;
        }
    }

    public class TransactionManager
    {
        private readonly Database database;

        internal TransactionManager(Database database) => this.database = database;

        public Transaction StartTransaction() => new Transaction(database);
    }

    // Objects opened for write stay so until the transaction ends; an aborted one takes its new objects out of the drawing.
    public class Transaction : IDisposable
    {
        private readonly Database database;
        private readonly List<DBObject> opened = new List<DBObject>();
        private readonly List<DBObject> created = new List<DBObject>();
        private bool ended;

        internal Transaction(Database database) => this.database = database;

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = Database.Find(id);
            if (obj == null) throw new ArgumentException(id.IsNull ? "eNullObjectId" : "eWasErased");
            if (mode == OpenMode.ForWrite) obj.UpgradeOpen();
            opened.Add(obj);
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (!add) return;
            database.Add(obj);
            created.Add(obj);
            opened.Add(obj);
        }

        public void Commit() => End(false);

        public void Abort() => End(true);

        public void Dispose() => End(true);

        private void End(bool abort)
        {
            if (ended) return;
            ended = true;
            if (abort) created.ForEach(database.Remove);
            opened.ForEach(obj => obj.Close());
        }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public readonly record struct Tolerance(double EqualVector, double EqualPoint);
}

namespace Autodesk.AutoCAD.Runtime
{
    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public class DynamicLinker
    {
        // The host's language.
        public int ProductLcid => CultureInfo.CurrentUICulture.LCID;
    }

    public static class Interop
    {
        // Here a managed object owns no native one, so there is nothing to keep or delete.
        public static void SetAutoDelete(object wrapper, bool autoDelete) { }
    }
}
