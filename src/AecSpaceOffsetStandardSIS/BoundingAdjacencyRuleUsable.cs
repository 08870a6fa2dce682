using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Aec.SpaceOffsetRulesManager;

using Autodesk.Aec.Arch.DatabaseServices;

namespace AecSpaceOffsetStandardSIS {
    /// <summary>
    /// BoundingAdjacencyRuleUsable class inherited from AecBoundingAdjacencyRule
    /// with overridden Apply method will be used to calculate the offset between spaces in a view
    /// </summary>
    public class BoundingAdjacencyRuleUsable : Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingAdjacencyRule {
        /// <summary>
        /// Initializes Instance of BoundingAdjacencyRuleUsable object with the standard it applies to
        /// </summary>
        public BoundingAdjacencyRuleUsable(AecSpaceOffsetStandardSIS standardSIS) {
            standard = standardSIS;
        }
        /// <summary>
        /// This must not be null. Apply dereferences it whenever idSpace or idAdjSpace is not null.
        /// </summary>
        private AecSpaceOffsetStandardSIS standard = null;
        /// <summary>
        ///  Overridden method to apply for a object pair. Inherited from Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingAdjacencyRule
        /// with overridden Apply method will be used to calculate offset information between spaces.
        /// </summary>
        /// <param name="idSpace">The ObjectId of the Space</param>
        /// <param name="idObject">The ObjectId of the Bounding Object</param>
        /// <param name="idAdjSpace">The ObjectId of the adjacent Space</param>
        /// <returns>AecSpaceOffsetInfo object</returns>
        public override Autodesk.Aec.SpaceOffsetRulesManager.AecSpaceOffsetInfo Apply(ObjectId idSpace, ObjectId idObject, ObjectId idAdjSpace) {
            // Both names start as "", so a null space or adjacent space never matches "Exterior"
            // or "Shaft" below.
            string sSpaceType = "";
            string sAdjSpaceType = "";
            bool spaceInSISZone, adjSpaceInSISZone;
            spaceInSISZone = adjSpaceInSISZone = false;
            Autodesk.Aec.SpaceOffsetRulesManager.AecSpaceOffsetInfo result = null;
            if (!idSpace.IsNull) sSpaceType = standard.Classification(idSpace.Database).GetClassificationName(idSpace);
            // The adjacent space is classified with the definition from idSpace's database, not
            // from its own.
            if (!idAdjSpace.IsNull) sAdjSpaceType = standard.Classification(idSpace.Database).GetClassificationName(idAdjSpace);

            // The whole rule reads through one transaction on the space's database, including the
            // wall opened below.
            Database db = idSpace.Database;
            Type objType = AecSpaceOffsetStandard.GetType(idObject);
            using (Transaction trans = db.TransactionManager.StartTransaction()) {
                // The 0.15 offset is converted to the drawing's units before use. It is computed
                // even when no branch returns it.
                double VerticalOffset = AecSpaceOffsetStandardSIS.convertToCurrentDbUnitType(db, trans, 0.15);

                // With a null object only the shaft tests below can set a result. Otherwise the
                // logical-height default is returned.
                if (!idObject.IsNull) {
                    // when idObject is not null then do the following things
                    if (objType == typeof(Autodesk.Aec.DatabaseServices.MassElement) ||
                        (objType == typeof(Autodesk.Aec.Structural.DatabaseServices.Member) && standard.IsColumn(idObject))) {
                        // Mass or Column boundaries the Space
                        if (AecSpaceOffsetStandard.IsObjectFreestandingInSpace(idObject, idSpace)) {
                            // is column or mass
                            result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, VerticalOffset);
                        }
                        else if (standard.AreSpacesInSameZone(idSpace, idAdjSpace, true, false, out spaceInSISZone, out adjSpaceInSISZone)) {
                            // Spaces are in same zone
                            if (idAdjSpace.IsNull || sAdjSpaceType == "Exterior") {
                                // outside Space
                                result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject);
                            }
                            else {
                                // inside a Space
                                result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, VerticalOffset);
                            }
                        }
                        else {
                            // Adjacent Space in a different Zone
                            result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject);
                        }
                    }
                    else if (objType == typeof(Autodesk.Aec.Arch.DatabaseServices.Wall)) {
                        // when the space is bounded by a wall
                        Wall wall = trans.GetObject(idObject, OpenMode.ForRead) as Wall;
                        if (wall != null) {
                            // The width is converted to metric so the 0.3 limits hold in any
                            // drawing unit. A wall 0.3 wide or narrower sets no result in the
                            // branches that test width, so it falls to the logical-height default.
                            // For example, a 0.25 m freestanding wall gives
                            // kSpaceOffsetFromLogicalHeight.
                            double width = standard.convertToMetric(db, trans, wall.Width);
                            // if Wall is freestanding and greater then .3m then set to object
                            if (AecSpaceOffsetStandard.IsObjectFreestandingInSpace(idObject, idSpace)) {
                                // measure offset from object if width > .3m
                                if (width > 0.3) result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, VerticalOffset);
                            }
                            else if (standard.AreSpacesInSameZone(idSpace, idAdjSpace, true, true, out spaceInSISZone, out adjSpaceInSISZone)) {
                                // gross Spaces
                                if (idAdjSpace.IsNull || sAdjSpaceType == "Exterior") {
                                    // outside Space
                                    result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject);
                                }
                                else if (width > 0.3) result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, VerticalOffset);
                            }
                            else {
                                // Space to adjacent Space
                                if (idAdjSpace.IsNull || sAdjSpaceType == "Exterior" || (spaceInSISZone && adjSpaceInSISZone)) {
                                    // no adjacent space or outside Space
                                    result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject);
                                } else if (width > 0.3) result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, VerticalOffset);
                            }
                        }
                    }// wall
                }
                // The shaft tests run after the object tests and overwrite their result whenever
                // exactly one of the two spaces is a Shaft. Two shafts, or neither, keep the
                // earlier result.
                if (sSpaceType == "Shaft" && sAdjSpaceType != "Shaft") {
                    // Shaft boundary limit only to other then Shaft; 
                    if (standard.AreSpacesInSameZone(idSpace, idAdjSpace, false, false, out spaceInSISZone, out adjSpaceInSISZone)) {
                        result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, VerticalOffset);
                    } else {
                        // A shaft whose neighbour is in another zone measures from the logical
                        // boundary. The reverse pair, at the else below, measures from the object
                        // instead.
                        result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromLogicalBoundary);
                    }
                } else if (sSpaceType != "Shaft" && sAdjSpaceType == "Shaft") {
                    if (standard.AreSpacesInSameZone(idSpace, idAdjSpace, false, false, out spaceInSISZone, out adjSpaceInSISZone)) {
                        // Shaft to space in zone set to object measure
                        result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, VerticalOffset);
                    } else {
                        result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject);
                    }
                }
                // The transaction only reads, so it is committed before the default is chosen.
                trans.Commit();
                // need default if value is still null
                if (result == null) result = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromLogicalHeight);
                return result;
            }
        }
    }
}
