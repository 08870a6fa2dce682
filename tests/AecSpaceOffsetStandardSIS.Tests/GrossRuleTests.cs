/*
 * Checks the gross rule set of the loaded SIS standard against the shared Plan drawing: its two
 * void rules, which objects its object rule lets bound a space, and the offsets its adjacency rule
 * gives between interior, exterior and missing neighbours.
 */
using System.Linq;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.SpaceOffsetRulesManager;
using Xunit;

namespace AecSpaceOffsetStandardSIS.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit build one Plan for all tests of this class and dispose it
    /// afterwards, so a test that changed the drawing would change it for the others.
    /// </summary>
    public class GrossRuleTests : IClassFixture<Plan>
    {
        private readonly Plan plan;

        public GrossRuleTests(Plan plan) => this.plan = plan;

        [Fact]
        public void GrossRulesRemoveVoidsLeaveOutColumnsAndIncludeWallsBetweenRooms()
        {
            AecSpaceOffsetRules gross = plan.Standard.GrossRules();
            // Both void rules are asked with an empty Ring; the expected order is the order in
            // which the rules were appended.
            Assert.Equal(new[] { AecSpaceOffsetVoidType.Acad, AecSpaceOffsetVoidType.FreestandingWall }, gross.SpaceVoidRules.Select(rule => rule.Apply(plan.A, new Ring()).VoidType));
            Assert.Equal(new[] { typeof(Wall) }, gross.SpaceVoidRules[1].RegisteredTypes);
            // FreeColumn's footprint lies wholly inside A's 4 by 3 profile, while ThinWall lies
            // just outside its right edge, from x 4 to 4.2.
            Assert.False(gross.BoundingObjectRules[0].Apply(plan.A, plan.FreeColumn));
            Assert.True(gross.BoundingObjectRules[0].Apply(plan.A, plan.ThinWall));
            Assert.Equal(new AecSpaceOffsetInfo(AecSpaceOffsetType.NoOffset), gross.BoundingAdjacencyRules[0].Apply(plan.A, plan.ThinWall, plan.B));
        }

        [Fact]
        public void MassElementsBlocksAndStairsAreLeftOutAndOtherMembersIncluded()
        {
            AecBoundingObjectRule rule = plan.Standard.GrossRules().BoundingObjectRules[0];
            Assert.False(rule.Apply(plan.A, plan.Mass));
            Assert.False(rule.Apply(plan.A, plan.Block));
            Assert.False(rule.Apply(plan.A, plan.Stair));
            Assert.True(rule.Apply(plan.A, plan.Beam));
        }

        [Fact]
        public void ExteriorSpacesIncludeTheObjectBetweenThemAndAreOffsetFromInteriorOnes()
        {
            AecBoundingAdjacencyRule rule = plan.Standard.GrossRules().BoundingAdjacencyRules[0];
            Assert.Equal(AecSpaceOffsetType.NoOffset, rule.Apply(plan.Exterior, plan.ThinWall, plan.Exterior).OffsetType);
            // A default ObjectId has no drawing, so Database.Find gives null for it: the wall has
            // no space on its other side.
            Assert.Equal(AecSpaceOffsetType.ConstantOffset, rule.Apply(plan.A, plan.ThinWall, default).OffsetType);
            Assert.Equal(AecSpaceOffsetType.ConstantOffset, rule.Apply(plan.A, plan.ThinWall, plan.Exterior).OffsetType);
            Assert.Equal(AecSpaceOffsetType.OffsetIn, rule.Apply(plan.Exterior, plan.ThinWall, plan.A).OffsetType);
        }
    }
}
