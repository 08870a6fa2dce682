/*
 * Decides how an opening in a bounding object between two spaces is treated when usable-area
 * offsets are computed. Apply first checks whether the bounding object is a Wall. It then reads
 * the opening as a Door or an Opening, converts its width to metric through the stored standard,
 * and maps wall and width to an AecSpaceOffsetOpeningType. When the object and the opening are in
 * different databases, the object is read in its own transaction, which is committed and disposed
 * before the opening's transaction starts; otherwise one transaction serves both reads.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Aec.SpaceOffsetRulesManager;

using Autodesk.Aec.Arch.DatabaseServices;

namespace AecSpaceOffsetStandardSIS {
    /// <summary>
    /// Inherited from Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingOpeningRule with overriden Apply method.
    /// </summary>
    public class BoundingOpeningRuleUsable : Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingOpeningRule {
        /// <summary>
        /// Initializes instance of BoundingOpeningRuleUsable class
        /// </summary>
        /// <param name="standardSIS">standard</param>
        public BoundingOpeningRuleUsable(AecSpaceOffsetStandardSIS standardSIS) {
            standard = standardSIS;
            this.RegisterType(typeof(Door));
            this.RegisterType(typeof(Opening));
        }
        /// <summary>
        /// Supplies convertToMetric for the width tests in Apply; the constructor stores it and
        /// Apply uses it without a null check.
        /// </summary>
        private AecSpaceOffsetStandardSIS standard = null;
        /// <summary>
        /// Overriden Apply method. Calculates a opening rule between spaces
        /// </summary>
        /// <param name="idSpace">ObjectId of space or spaces</param>
        /// <param name="idAdjSpace">ObjectId of adjacent space</param>
        /// <param name="idObject">ObjectId of Object or Objects to evaluate</param>
        /// <param name="idOpening">ObjectId of Opening between space representing Opening rule</param>
        /// <returns>AecSpaceOffsetOpeningInfo</returns>
        public override Autodesk.Aec.SpaceOffsetRulesManager.AecSpaceOffsetOpeningInfo Apply(ObjectId idSpace, ObjectId idAdjSpace, ObjectId idObject, ObjectId idOpening) {
            bool bIsSameDatabase = idOpening.Database == idObject.Database;
            Autodesk.Aec.SpaceOffsetRulesManager.AecSpaceOffsetOpeningInfo result = null;
            Transaction objectTransaction = null;
            Transaction openingTransaction = null;
            bool bIsWall = false;
            // Different databases need separate transactions, and the object's transaction is
            // closed inside this branch, so only bIsWall carries its result forward.
            if (!bIsSameDatabase) {
                objectTransaction = idObject.Database.TransactionManager.StartTransaction();
                if (objectTransaction != null) {
                    Wall wall = objectTransaction.GetObject(idObject, OpenMode.ForRead) as Wall;
                    if (wall != null)
                        bIsWall = true;
                    objectTransaction.Commit(); objectTransaction.Dispose();
                }
                openingTransaction = idOpening.Database.TransactionManager.StartTransaction();
            } else {
                openingTransaction = idOpening.Database.TransactionManager.StartTransaction();
                if (openingTransaction != null) {
                    Wall wall = openingTransaction.GetObject(idObject, OpenMode.ForRead) as Wall;
                    if (wall != null) bIsWall = true;
                }
            }
            if (openingTransaction != null) {
                Opening opening = openingTransaction.GetObject(idOpening, OpenMode.ForRead) as Opening;
                // Both casts are tried on the same id, and the checks below prefer the Door result
                // whenever it is non-null.
                Door door = openingTransaction.GetObject(idOpening, OpenMode.ForRead) as Door; double width = 0.0;
                if (door != null) width = standard.convertToMetric(idOpening.Database, openingTransaction, door.Width);
                else if (opening != null) width = standard.convertToMetric(idOpening.Database, openingTransaction, opening.Width);
                // Widths under 1.5 in metric units, or openings not in a wall, are not supported:
                // a 0.9 door gives kNotSupported, while a 1.8 door in a wall gives KDoor. An id
                // that is neither Door nor Opening keeps width 0.0 and so also ends up here.
                if (width < 1.5 || !bIsWall) result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.kNotSupported);
                else if (door != null) result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.KDoor);
                else if (opening != null) result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.kWindow);
                else result = new AecSpaceOffsetOpeningInfo(AecSpaceOffsetOpeningType.kClearOpening);
                openingTransaction.Commit(); openingTransaction.Dispose();
            }
            // Stays null only if no opening transaction was started.
            return result;
        }
    }
}
