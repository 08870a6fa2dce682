using Autodesk.Aec.SpaceOffsetRulesManager;
using Xunit;
using Standard = AecSpaceOffsetStandardSIS.AecSpaceOffsetStandardSIS;

namespace AecSpaceOffsetStandardSIS.Tests
{
    public class StandardTests
    {
        [Fact]
        public void LoadingTheStandardNamesItFromItsResourcesAndInstallsItsRules()
        {
            Standard standard = new Standard();
            standard.Load();

            Assert.Equal("SIS", standard.Name);
            AecSpaceOffsetRules net = standard.NetRules(), usable = standard.UsableRules(), gross = standard.GrossRules();
            Assert.IsType<SpaceRuleOnePointNineMeters>(net.SpaceRule);
            Assert.IsType<BoundingOpeningRuleNet>(Assert.Single(net.BoundingOpeningRules));
            Assert.IsType<BoundingAdjacencyRuleNet>(Assert.Single(net.BoundingAdjacencyRules));
            Assert.IsType<SpaceRuleOnePointNineMeters>(usable.SpaceRule);
            Assert.IsType<BoundingOpeningRuleUsable>(Assert.Single(usable.BoundingOpeningRules));
            Assert.IsType<BoundingAdjacencyRuleUsable>(Assert.Single(usable.BoundingAdjacencyRules));
            Assert.Null(gross.SpaceRule);
            Assert.Collection(gross.SpaceVoidRules, rule => Assert.IsType<RemoveSpaceVoidsAcadRule>(rule), rule => Assert.IsType<RemoveSpaceVoidsFreestandingWallRule>(rule));
            Assert.IsType<BoundingObjectRuleGross>(Assert.Single(gross.BoundingObjectRules));
            Assert.IsType<BoundingAdjacencyRuleGross>(Assert.Single(gross.BoundingAdjacencyRules));
        }
    }
}
