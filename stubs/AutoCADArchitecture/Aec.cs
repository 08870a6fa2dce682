// A plain stand-in for the part of AutoCAD Architecture's managed API that the SIS standard calls, written from its callers.
// It is not the host: objects carry only what the standard reads; Clipper2 does the profile geometry.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Clipper2Lib;
using AecProfile = Autodesk.Aec.Geometry.Profile;

namespace Autodesk.Aec
{
    public enum BuiltInUnit { Meter, Millimeter }
}

namespace Autodesk.Aec.Utility
{
    public static class EqualityUtility
    {
        public const double AngleTolerance = 1e-6;
        public const double DistanceTolerance = 1e-6;
    }
}

namespace Autodesk.Aec.ApplicationServices
{
    // The drawing's setup: one per drawing.
    public class DrawingSetupVariables : DBObject
    {
        public BuiltInUnit LinearUnit { get; set; } = BuiltInUnit.Meter;

        public static ObjectId GetInstance(Database database, bool createIfNotFound)
        {
            if (!database.NamedDictionary("AEC_VARS").TryGetValue("DrawingSetup", out ObjectId id) && createIfNotFound)
            {
                id = database.AddRecord("AEC_VARS", "DrawingSetup", new DrawingSetupVariables());
            }
            return id;
        }
    }
}

namespace Autodesk.Aec.DatabaseServices
{
    public readonly record struct ObjectId(Autodesk.AutoCAD.DatabaseServices.ObjectId Id);

    public class ObjectIdCollection : List<ObjectId> { }

    // An AEC object placed in the drawing, with the footprint that it covers in plan.
    public class Geo : DBObject
    {
        public AecProfile Footprint { get; set; }
    }

    public class MassElement : Geo { }

    public class MultiViewBlockReference : DBObject { }

    public class DictionaryRecordNameTranslator { }

    public class DictionaryRecordAlternateNameTranslator { }

    // A classification definition: its classifications by name, with their display names.
    public class ClassificationDefinition : DBObject
    {
        public string DisplayName { get; set; }
        public Dictionary<string, string> Classifications { get; } = new Dictionary<string, string>();
        public DictionaryRecordAlternateNameTranslator Translator { get; set; }
    }
}

namespace Autodesk.Aec.Geometry
{
    // A planar region; every operation gives a new profile.
    public class Profile
    {
        private const int Precision = 6;
        internal readonly PathsD Paths;

        public Profile() : this(new PathsD()) { }

        // The host builds a profile from its points: x0, y0, x1, y1, ...
        public Profile(params double[] xy) : this(Clipper.Union(new PathsD { Clipper.MakePath(xy) }, new PathsD(), FillRule.NonZero, Precision)) { }

        internal Profile(PathsD paths) => Paths = paths;

        // An area within the tolerance of zero is zero.
        public double Area(double tolerance)
        {
            double area = Clipper.Area(Paths);
            return area > tolerance ? area : 0.0;
        }

        // A negative distance shrinks the region.
        public Profile OffsetUniform(double distance) => new Profile(Clipper.InflatePaths(Paths, distance, JoinType.Miter, EndType.Polygon, 2.0, Precision));

        public Profile IntersectWith(Profile other, Autodesk.AutoCAD.Geometry.Tolerance tolerance)
        {
            int digits = Math.Clamp((int)Math.Ceiling(-Math.Log10(tolerance.EqualPoint)), 0, 8);
            return new Profile(Clipper.Intersect(Paths, other.Paths, FillRule.NonZero, digits));
        }

        internal Profile Subtract(Profile other) => new Profile(Clipper.Difference(Paths, other.Paths, FillRule.NonZero, Precision));
    }

    public class Ring { }
}

namespace Autodesk.Aec.Modeler
{
    // A prism: a profile between two heights.
    public class Body
    {
        internal readonly AecProfile Profile;
        internal readonly double Bottom, Top;

        internal Body(AecProfile profile, double bottom, double top)
        {
            Profile = profile;
            Bottom = bottom;
            Top = top;
        }
    }
}

namespace Autodesk.Aec.Structural.DatabaseServices
{
    public enum MemberType { COLUMN, BEAM }

    public class Member : Autodesk.Aec.DatabaseServices.Geo
    {
        public MemberType MemberType { get; set; }
    }
}
