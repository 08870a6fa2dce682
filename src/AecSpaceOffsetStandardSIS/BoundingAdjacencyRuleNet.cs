using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Aec.SpaceOffsetRulesManager;

using Autodesk.Aec.Arch.DatabaseServices;

namespace AecSpaceOffsetStandardSIS {
    /// <summary>
    /// BoundingAdjacencyRuleNet class inherited from AecBoundingAdjacencyRule
    /// with overridden Apply method will be used to calculate the offset between spaces in a view
    /// </summary>
    public class BoundingAdjacencyRuleNet : Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingAdjacencyRule {
        /// <summary>
        /// Initializes Instance of BoundingAdjacencyRuleNet object. Does nothing other than calling base class Constructor
        /// </summary>
        public BoundingAdjacencyRuleNet() {
        }
        /// <summary>
        ///  Overridden method to apply for a object pair. Inherited from Autodesk.Aec.SpaceOffsetRulesManager.AecBoundingAdjacencyRule
        /// with overridden Apply method will be used to calculate offset information between spaces.
        /// </summary>
        /// <param name="idSpace">The ObjectId of the Space</param>
        /// <param name="idObject">The ObjectId of the Bounding Object</param>
        /// <param name="idAdjSpace">The ObjectId of the adjacent Space</param>
        /// <returns>AecSpaceOffsetInfo object</returns>
        public override Autodesk.Aec.SpaceOffsetRulesManager.AecSpaceOffsetInfo Apply(ObjectId idSpace, ObjectId idObject, ObjectId idAdjSpace) {
            // Net area measures every pair from the bounding object with no vertical offset. The
            // space, the object and the adjacent space are never read.
            return new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject);
        }
    }
}
