// A plain stand-in for the architectural objects of AutoCAD Architecture's managed API that the SIS standard calls.
// It is not the host: the host's drawing tools, display and space boundary detection are not here.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.Modeler;
using Autodesk.AutoCAD.DatabaseServices;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using AecObjectId = Autodesk.Aec.DatabaseServices.ObjectId;

namespace Autodesk.Aec.Arch.DatabaseServices
{
    public enum SpaceGeometryType { TwoDimensional, Volumetric }

    public enum SpaceProfileType { Ideal }

    public class Space : DBObject
    {
        public Profile BaseProfile { get; set; }
        public SpaceGeometryType GeometryType { get; set; }
        public double CeilingHeight { get; set; }

        // The classification that the space has under each classification definition.
        public Dictionary<ObjectId, string> Classifications { get; } = new Dictionary<ObjectId, string>();

        // The prism of its profile from floor to ceiling.
        public Body GetBody(SpaceProfileType profileType) => new Body(BaseProfile, 0.0, CeilingHeight);
    }

    public class Zone : DBObject
    {
        public ObjectId StyleId { get; set; }

        // The spaces and zones that the zone holds.
        public List<ObjectId> Contents { get; } = new List<ObjectId>();

        // The zones of the object's drawing that hold it directly.
        public static ObjectIdCollection OwnerZones(AecObjectId id)
        {
            ObjectIdCollection zones = new ObjectIdCollection();
            zones.AddRange(id.Id.Database.Objects.OfType<Zone>().Where(zone => zone.Contents.Contains(id.Id)).Select(zone => new AecObjectId(zone.ObjectId)));
            return zones;
        }
    }

    public class ZoneStyle : DBObject
    {
        private bool isLocked;

        public bool ExclusiveSpace { get; set; }
        public string Description { get; set; }
        public DictionaryRecordNameTranslator Translator { get; set; }

        public bool IsLocked
        {
            get => isLocked;
            set { AssertWriteEnabled(); isLocked = value; }
        }

        public void SetToStandard(Database database)
        {
            ExclusiveSpace = false;
            Description = "";
            IsLocked = false;
        }

        // The stand-in's styles hold no settings that come from the drawing (display, units).
        public void SubSetDatabaseDefaults(Database database) { }
    }

    // The drawing's zone styles by name.
    public class DictionaryZoneStyle
    {
        private const string Name = "AEC_ZONE_STYLES";
        private readonly Database database;

        public DictionaryZoneStyle(Database database) => this.database = database;

        public bool Has(string name, Transaction transaction) => database.NamedDictionary(Name).ContainsKey(name);

        public void AddNewRecord(string name, DBObject style) => database.AddRecord(Name, name, style);

        public ObjectId GetAt(string name) => database.NamedDictionary(Name)[name];
    }

    public class Wall : Geo
    {
        public double Width { get; set; }
    }

    public class Door : DBObject
    {
        public double Width { get; set; }
    }

    public class Opening : DBObject
    {
        public double Width { get; set; }
    }

    public class Stair : DBObject { }
}
