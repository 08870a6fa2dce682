/*
 * Checks the usable and net offset rules that the fixture's standard produces, asking them about
 * fixture spaces, walls, columns, doors and shafts. xUnit builds one Plan for the whole class and
 * passes it to the constructor, so every test except the last shares that instance. Expected
 * offsets are whole AecSpaceOffsetInfo values, so both the offset type and the distance must
 * match. The last test builds its own millimetre Plan and disposes it when the test ends.
 */
using Autodesk.Aec;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.SpaceOffsetRulesManager;
using Xunit;

namespace AecSpaceOffsetStandardSIS.Tests
{
    public class UsableRuleTests : IClassFixture<Plan>
    {
        /// <summary>
        /// The 0.15 distance is the metre-drawing value; the millimetre test expects 150 for the
        /// same free-column case.
        /// </summary>
        private static readonly AecSpaceOffsetInfo Above = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, 0.15);
        /// <summary>
        /// Built without a distance, so equality tells a floor offset apart from Above.
        /// </summary>
        private static readonly AecSpaceOffsetInfo Floor = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject);
        private static readonly AecSpaceOffsetInfo Height = new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromLogicalHeight);
        private readonly Plan plan;

        /// <summary>
        /// xUnit passes in the shared fixture instance here.
        /// </summary>
        public UsableRuleTests(Plan plan) => this.plan = plan;

        [Fact]
        public void UsableRulesLeaveOutShaftsTakeAWideDoorAndMeasureAboveTheFloorFromAFreeColumn()
        {
            AecSpaceOffsetRules usable = plan.Standard.UsableRules();
            Assert.Equal(AecSpaceRuleResult.None, usable.SpaceRule.Apply(plan.Shaft));
            Assert.Equal(AecSpaceOffsetOpeningType.KDoor, usable.BoundingOpeningRules[0].Apply(plan.A, plan.B, plan.ThinWall, plan.Door).OpeningType);
            // Passing default as the last argument checks the case with no second space.
            Assert.Equal(Above, usable.BoundingAdjacencyRules[0].Apply(plan.A, plan.FreeColumn, default));
        }

        [Fact]
        public void TheUsableBoundaryIsEmptyForARoomNarrowerThanPointSixMetersAtOnePointNine()
        {
            AecSpaceRule rule = plan.Standard.UsableRules().SpaceRule;
            // The 0.5-wide profile is below the 0.6 limit named in the test, so the boundary area
            // comes back as zero.
            Assert.Equal(0.0, rule.GetBoundary(plan.Narrow, plan.Rect(0, 0, 0.5, 3)).Area(0.01));
            Profile given = plan.Rect(0.1, 0.1, 3.9, 2.9);
            // For a wide enough space, the given profile comes back with the same area, compared
            // to six decimal places.
            Assert.Equal(given.Area(0.01), rule.GetBoundary(plan.A, given).Area(0.01), 6);
        }

        [Fact]
        public void ColumnsAndMassElementsAreMeasuredAboveTheFloorOnlyBetweenSpacesOfOneZone()
        {
            Assert.Equal(Above, plan.Usable(plan.A, plan.Mass, plan.B));
            Assert.Equal(Above, plan.Usable(plan.Nested, plan.Column, plan.A));
            Assert.Equal(Floor, plan.Usable(plan.A, plan.Column, plan.C));
            Assert.Equal(Floor, plan.Usable(plan.Nested, plan.Column, plan.C));
            Assert.Equal(Floor, plan.Usable(plan.D, plan.Mass, plan.Exterior));
            // A beam between the same two spaces gets Height, not Above.
            Assert.Equal(Height, plan.Usable(plan.A, plan.Beam, plan.B));
        }

        [Fact]
        public void WallsAreMeasuredAboveTheFloorWhenThickerThanPointThreeMeters()
        {
            Assert.Equal(Above, plan.Usable(plan.A, plan.FreeThickWall, default));
            Assert.Equal(Height, plan.Usable(plan.A, plan.FreeThinWall, default));
            Assert.Equal(Height, plan.Usable(plan.A, plan.ThinWall, plan.B));
            Assert.Equal(Above, plan.Usable(plan.A, plan.ThickWall, plan.B));
            Assert.Equal(Floor, plan.Usable(plan.D, plan.ThinWall, plan.Exterior));
            Assert.Equal(Floor, plan.Usable(plan.A, plan.ThinWall, plan.C));
            Assert.Equal(Height, plan.Usable(plan.A, plan.ThinWall, plan.D));
            // Unlike FreeThinWall, ThinWall with default gives Floor, so the result depends on the
            // wall object and not only on the missing space.
            Assert.Equal(Floor, plan.Usable(plan.A, plan.ThinWall, default));
        }

        [Fact]
        public void ShaftsAreMeasuredFromTheObjectInsideAZoneAndFromTheLogicalBoundaryOutsideIt()
        {
            Assert.Equal(Above, plan.Usable(plan.Shaft, plan.ThinWall, plan.B));
            Assert.Equal(new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromLogicalBoundary), plan.Usable(plan.LoneShaft, plan.ThinWall, plan.A));
            Assert.Equal(Above, plan.Usable(plan.LoneShaft, plan.ThinWall, plan.D));
            // With the shaft as the second space, Shaft still gives Above but LoneShaft gives
            // Floor rather than the logical boundary, so the rule is not symmetric in its spaces.
            Assert.Equal(Above, plan.Usable(plan.A, plan.ThinWall, plan.Shaft));
            Assert.Equal(Floor, plan.Usable(plan.A, plan.ThinWall, plan.LoneShaft));
        }

        [Fact]
        public void ThresholdsAreInMetersWhateverTheDrawingUnit()
        {
            using Plan mm = new Plan(BuiltInUnit.Millimeter);
            AecSpaceOffsetRules net = mm.Standard.NetRules();
            Assert.Equal(new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject, 150), mm.Usable(mm.A, mm.FreeColumn, default));
            Assert.Equal(Height, mm.Usable(mm.A, mm.ThinWall, mm.B));
            Assert.Equal(AecSpaceOffsetOpeningType.KDoor, net.BoundingOpeningRules[0].Apply(mm.A, mm.B, mm.ThinWall, mm.Door).OpeningType);
            // Door still gives KDoor, while NarrowDoor with the same walls and spaces gives
            // kNotSupported, so the width limit holds in a millimetre drawing.
            Assert.Equal(AecSpaceOffsetOpeningType.kNotSupported, net.BoundingOpeningRules[0].Apply(mm.A, mm.B, mm.ThinWall, mm.NarrowDoor).OpeningType);
            Assert.Equal(AecSpaceRuleResult.None, net.SpaceRule.Apply(mm.Low));
            // The narrow-room check is repeated in the millimetre plan and must still give zero
            // area.
            Assert.Equal(0.0, mm.Standard.UsableRules().SpaceRule.GetBoundary(mm.Narrow, mm.Rect(0, 0, 0.5, 3)).Area(0.01));
        }
    }
}
