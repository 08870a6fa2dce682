// A plain stand-in for AutoCAD Architecture's space offset rules manager, written from the SIS standard's calls.
// It is not the host: the host applies a standard's rules to the spaces of a drawing; here its caller does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.Modeler;
using Autodesk.AutoCAD.DatabaseServices;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;

namespace Autodesk.Aec.SpaceOffsetRulesManager
{
    public enum AecSpaceRuleResult { None, Process, OffsetUniform }

    public enum AecSpaceOffsetType { NoOffset, ConstantOffset, OffsetIn, kSpaceOffsetFromObject, kSpaceOffsetFromLogicalBoundary, kSpaceOffsetFromLogicalHeight }

    public enum AecSpaceOffsetOpeningType { kNotSupported, KDoor, kWindow, kClearOpening }

    public enum AecSpaceOffsetVoidType { Acad, FreestandingWall }

    public record AecSpaceOffsetInfo(AecSpaceOffsetType OffsetType, double VerticalOffset = 0.0);

    public record AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType OpeningType);

    public record AecSpaceOffsetVoidInfo(AecSpaceOffsetVoidType VoidType);

    // The mark for every type of object.
    public sealed class kAllTypes { }

    // A rule that the host applies to the types of object that it registers.
    public abstract class AecTypedRule
    {
        private readonly List<Type> types = new List<Type>();

        public IReadOnlyList<Type> RegisteredTypes => types;

        protected void RegisterType(Type type) => types.Add(type);
    }

    public abstract class AecSpaceRule
    {
        public abstract AecSpaceRuleResult Apply(ObjectId idSpace);

        public virtual Profile GetBoundary(ObjectId idSpace, Profile profile) => profile;
    }

    public abstract class AecBoundingOpeningRule : AecTypedRule
    {
        public abstract AecSpaceOffsetOpeningInfo Apply(ObjectId idSpace, ObjectId idAdjSpace, ObjectId idObject, ObjectId idOpening);
    }

    public abstract class AecBoundingAdjacencyRule
    {
        public abstract AecSpaceOffsetInfo Apply(ObjectId idSpace, ObjectId idObject, ObjectId idAdjSpace);
    }

    public abstract class AecSpaceVoidRule : AecTypedRule
    {
        public abstract AecSpaceOffsetVoidInfo Apply(ObjectId idSpace, Ring ring);
    }

    public abstract class AecBoundingObjectRule : AecTypedRule
    {
        public abstract bool Apply(ObjectId idSpace, ObjectId idObject);
    }

    // The rules of one kind of area, in the order that they were set.
    public class AecSpaceOffsetRules
    {
        private readonly List<AecBoundingOpeningRule> openingRules = new List<AecBoundingOpeningRule>();
        private readonly List<AecBoundingAdjacencyRule> adjacencyRules = new List<AecBoundingAdjacencyRule>();
        private readonly List<AecSpaceVoidRule> voidRules = new List<AecSpaceVoidRule>();
        private readonly List<AecBoundingObjectRule> objectRules = new List<AecBoundingObjectRule>();

        public AecSpaceRule SpaceRule { get; private set; }
        public IReadOnlyList<AecBoundingOpeningRule> BoundingOpeningRules => openingRules;
        public IReadOnlyList<AecBoundingAdjacencyRule> BoundingAdjacencyRules => adjacencyRules;
        public IReadOnlyList<AecSpaceVoidRule> SpaceVoidRules => voidRules;
        public IReadOnlyList<AecBoundingObjectRule> BoundingObjectRules => objectRules;

        public void SetSpaceRule(AecSpaceRule rule) => SpaceRule = rule;
        public void AppendBoundingOpeningRule(AecBoundingOpeningRule rule) => openingRules.Add(rule);
        public void AppendBoundingAdjacencyRule(AecBoundingAdjacencyRule rule) => adjacencyRules.Add(rule);
        public void AppendSpaceVoidRule(AecSpaceVoidRule rule) => voidRules.Add(rule);
        public void AppendBoundingObjectRule(AecBoundingObjectRule rule) => objectRules.Add(rule);
    }

    public abstract class AecSpaceOffsetStandard
    {
        private readonly AecSpaceOffsetRules netRules = new AecSpaceOffsetRules();
        private readonly AecSpaceOffsetRules usableRules = new AecSpaceOffsetRules();
        private readonly AecSpaceOffsetRules grossRules = new AecSpaceOffsetRules();
        private bool loaded;

        public string Name { get; private set; }

        protected void SetName(string name) => Name = name;

        public AecSpaceOffsetRules NetRules() => netRules;
        public AecSpaceOffsetRules UsableRules() => usableRules;
        public AecSpaceOffsetRules GrossRules() => grossRules;

        protected internal abstract void InitRules();

        protected internal virtual void InitDatabase(Database database, bool isCurrent) { }

        protected internal virtual bool IsStandardStyle(ObjectId idStyle) => false;

        // The host's calls: it loads the standard once, opens each drawing with it,
        // and asks it from the zone style dialog's "Standard Type" switch.
        public void Load()
        {
            if (loaded) return;
            loaded = true;
            InitRules();
        }

        public void OpenDrawing(Database database, bool isCurrent) => InitDatabase(database, isCurrent);

        public bool IsStandardType(ObjectId idStyle) => IsStandardStyle(idStyle);

        public static double ConvertUnit(BuiltInUnit from, BuiltInUnit to, double value) => value / UnitsPerMeter(from) * UnitsPerMeter(to);

        private static double UnitsPerMeter(BuiltInUnit unit) => unit == BuiltInUnit.Millimeter ? 1000.0 : 1.0;

        public static Type GetType(ObjectId id) => Database.Find(id)?.GetType();

        // The object's footprint lies inside the space's profile.
        public static bool IsObjectFreestandingInSpace(ObjectId idObject, ObjectId idSpace)
        {
            Profile footprint = (Database.Find(idObject) as Geo)?.Footprint;
            Profile profile = (Database.Find(idSpace) as Space)?.BaseProfile;
            return footprint != null && profile != null && footprint.Area(0.0) > 0.0 && footprint.Subtract(profile).Area(0.0) == 0.0;
        }
    }

    public static class Utility
    {
        // The body's section at that height, measured from its bottom when relative; null outside the body.
        public static Profile GetBodySlice(Body body, double height, bool relative)
        {
            double z = relative ? body.Bottom + height : height;
            return z < body.Bottom || z > body.Top ? null : body.Profile;
        }
    }

    // A standard's classification definition in one drawing.
    public class AecSpaceOffsetClassification
    {
        private const string Definitions = "AEC_CLASSIFICATION_SYSTEM_DEFS";

        public ObjectId ClassificationDefinitionID { get; private set; }

        public bool Init(Database database, Assembly assembly, CultureInfo culture, string resourceBaseName, string definitionName, string displayName, ref DictionaryRecordAlternateNameTranslator translator, bool isCurrent)
        {
            ResourceSet resources;
            try
            {
                resources = new ResourceManager(resourceBaseName, assembly).GetResourceSet(culture, true, true);
            }
            catch (MissingManifestResourceException)
            {
                return false;
            }

            if (!database.NamedDictionary(Definitions).TryGetValue(definitionName, out ObjectId id))
            {
                if (!isCurrent) return false;
                translator ??= new DictionaryRecordAlternateNameTranslator();
                ClassificationDefinition definition = new ClassificationDefinition { DisplayName = displayName, Translator = translator };
                foreach (DictionaryEntry entry in resources) definition.Classifications.Add((string)entry.Key, (string)entry.Value);
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    id = database.AddRecord(Definitions, definitionName, definition);
                    transaction.AddNewlyCreatedDBObject(definition, true);
                    transaction.Commit();
                }
            }
            ClassificationDefinitionID = id;
            return true;
        }

        // The classification that the object has under this definition; "" when it has none.
        public string GetClassificationName(ObjectId id)
        {
            Space space = Database.Find(id) as Space;
            return space != null && space.Classifications.TryGetValue(ClassificationDefinitionID, out string name) ? name : "";
        }
    }
}
