/*
 * Checks the net and usable rule sets of the SIS standard on the shared Plan drawing: which spaces
 * the net space rule offsets, processes or drops, and which openings in which bounding objects
 * both opening rules accept.
 */
using Autodesk.Aec.SpaceOffsetRulesManager;
using Xunit;

namespace AecSpaceOffsetStandardSIS.Tests
{
    public class NetRuleTests : IClassFixture<Plan>
    {
        private readonly Plan plan;

        public NetRuleTests(Plan plan) => this.plan = plan;

        [Fact]
        public void NetRulesOffsetATallVolumetricRoomTakeAWideDoorAndMeasureFromTheObject()
        {
            AecSpaceOffsetRules net = plan.Standard.NetRules();
            // A is volumetric with the default 2.5 m ceiling and is offset uniformly, whereas B,
            // which is two-dimensional, is only processed.
            Assert.Equal(AecSpaceRuleResult.OffsetUniform, net.SpaceRule.Apply(plan.A));
            Assert.Equal(AecSpaceOffsetOpeningType.KDoor, net.BoundingOpeningRules[0].Apply(plan.A, plan.B, plan.ThinWall, plan.Door).OpeningType);
            Assert.Equal(new AecSpaceOffsetInfo(AecSpaceOffsetType.kSpaceOffsetFromObject), net.BoundingAdjacencyRules[0].Apply(plan.A, plan.ThinWall, plan.B));
        }

        [Fact]
        public void TheNetSpaceRuleProcessesFlatSpacesAndShaftsAndLeavesOutLowRooms()
        {
            AecSpaceRule rule = plan.Standard.NetRules().SpaceRule;
            Assert.Equal(AecSpaceRuleResult.Process, rule.Apply(plan.B));
            Assert.Equal(AecSpaceRuleResult.Process, rule.Apply(plan.Shaft));
            // Low is volumetric with a 1.8 m ceiling, and a null id finds no space; both give
            // None, while a wall's id gives Process.
            Assert.Equal(AecSpaceRuleResult.None, rule.Apply(plan.Low));
            Assert.Equal(AecSpaceRuleResult.None, rule.Apply(default));
            Assert.Equal(AecSpaceRuleResult.Process, rule.Apply(plan.ThinWall));
        }

        [Fact]
        public void NetAndUsableOpeningRulesTakeOnlyWideOpeningsInWalls()
        {
            using Plan other = new Plan();
            // other is a second drawing, disposed when the test ends; its ThinWall id carries that
            // drawing, so a lookup by the id still reaches the wall.
            foreach (AecBoundingOpeningRule rule in new[] { plan.Standard.NetRules().BoundingOpeningRules[0], plan.Standard.UsableRules().BoundingOpeningRules[0] })
            {
                // Opening and Door are both 1.6 m wide and NarrowDoor 1.2 m; with Column as the
                // bounding object even the wide door gives kNotSupported.
                Assert.Equal(AecSpaceOffsetOpeningType.kWindow, rule.Apply(plan.A, plan.B, plan.ThinWall, plan.Opening).OpeningType);
                Assert.Equal(AecSpaceOffsetOpeningType.kNotSupported, rule.Apply(plan.A, plan.B, plan.ThinWall, plan.NarrowDoor).OpeningType);
                Assert.Equal(AecSpaceOffsetOpeningType.kNotSupported, rule.Apply(plan.A, plan.B, plan.Column, plan.Door).OpeningType);
                Assert.Equal(AecSpaceOffsetOpeningType.KDoor, rule.Apply(plan.A, plan.B, other.ThinWall, plan.Door).OpeningType);
            }
        }
    }
}
