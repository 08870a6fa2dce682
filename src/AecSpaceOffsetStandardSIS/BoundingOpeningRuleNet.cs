using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Aec.SpaceOffsetRulesManager;

using Autodesk.Aec.Arch.DatabaseServices;

namespace AecSpaceOffsetStandardSIS {
    /// <summary>
    /// Inherited from Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingOpeningRule
    /// with overridden Apply method will be used to calculate opening info type between spaces.
    /// Done to support .NET Business logic to be executed in different context via delegate to native wrapper;
    /// </summary>
    public class BoundingOpeningRuleNet : Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingOpeningRule {
        /// <summary>
        /// Initializes Instance of BoundingOpeningRuleNet object.
        /// </summary>
        /// <param name="standardSIS">AecSpaceOffsetStandardSIS object, defining a standard to which applies a rule</param>
        public BoundingOpeningRuleNet(AecSpaceOffsetStandardSIS standardSIS) {
            // Door and Opening are the only types this rule registers.
            standard = standardSIS;
            this.RegisterType(typeof(Door));
            this.RegisterType(typeof(Opening));
        }
        private AecSpaceOffsetStandardSIS standard = null;
        /// <summary>
        ///  Overridden method to apply for a object pair. Inherited from Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingOpeningRule
        /// with overridden Apply method will be used to calculate opening info type between spaces.
        /// </summary>
        /// <param name="idSpace">ObjectID of bounding space(s)</param>
        /// <param name="idAdjSpace">ObjectID of adjacent space(s)</param>
        /// <param name="idObject">ObjectID of bounding object</param>
        /// <param name="idOpening">ObjectId of opening</param>
        /// <returns>AecSpaceOffsetOpeningInfo object</returns>
        public override Autodesk.Aec.SpaceOffsetRulesManager.AecSpaceOffsetOpeningInfo Apply(ObjectId idSpace, ObjectId idAdjSpace, ObjectId idObject, ObjectId idOpening) {
            // The opening and its bounding object can lie in different databases. Each must then
            // be read through a transaction of its own database.
            bool bIsSameDatabase = idOpening.Database == idObject.Database;
            Autodesk.Aec.SpaceOffsetRulesManager.AecSpaceOffsetOpeningInfo result = null;
            Transaction openingTransaction = idOpening.Database.TransactionManager.StartTransaction();
            Transaction objectTransaction = null;
            Wall wall = null;
            Opening opening = openingTransaction.GetObject(idOpening, OpenMode.ForRead) as Opening;
            // The same id is cast both ways. The door test comes first below, so an object that
            // casts to both is treated as a door.
            Door door = openingTransaction.GetObject(idOpening, OpenMode.ForRead) as Door;
            if (bIsSameDatabase) {
                wall = openingTransaction.GetObject(idObject, OpenMode.ForRead) as Wall;
            }
            else {
                objectTransaction = idObject.Database.TransactionManager.StartTransaction();
                wall = objectTransaction.GetObject(idObject, OpenMode.ForRead) as Wall;
            }
            // The width stays 0.0 when the object is neither a Door nor an Opening, which is under
            // 1.5 and so gives kNotSupported.
            double width = 0.0;
            if (door != null) width = standard.convertToMetric(idOpening.Database, openingTransaction, door.Width);
            else if (opening != null) width = standard.convertToMetric(idOpening.Database, openingTransaction, opening.Width);
            // The width is metric after conversion. For example, a 1.2 m door gives kNotSupported,
            // and a 1.8 m door in a wall gives KDoor. An opening in anything but a wall is not
            // supported.
            if (width < 1.5 || wall == null) result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.kNotSupported);
            else if (door != null) /* Door */ result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.KDoor);
            else if (opening != null) /* Window */ result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.kWindow);
            else /* Clear Opening */ result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.kClearOpening);
            openingTransaction.Commit(); openingTransaction.Dispose();
            // objectTransaction exists only when the databases differ.
            if(!bIsSameDatabase) { objectTransaction.Commit(); objectTransaction.Dispose(); }
            return result;
        }
    }
}
