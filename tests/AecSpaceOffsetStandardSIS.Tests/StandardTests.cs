/*
 * Tests the standard's host-facing calls, each on a standard of its own: loading names it and
 * fills the three rule sets, opening a current drawing installs the space classification and a
 * locked zone style, an SIS style already in the drawing is reused, and a destroyed drawing is no
 * longer held by the standard.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.SpaceOffsetRulesManager;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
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

        [Fact]
        public void OpeningTheCurrentDrawingGivesItTheSpaceTypesAndTheLockedZoneStyle()
        {
            using Plan plan = new Plan();
            ObjectId idDefinition = plan.Standard.Classification(plan.Db).ClassificationDefinitionID;
            ObjectId idStyle = plan.Standard.ZoneStyleId(plan.Db);

            using Transaction transaction = plan.Db.TransactionManager.StartTransaction();
            ClassificationDefinition definition = (ClassificationDefinition)transaction.GetObject(idDefinition, OpenMode.ForRead);
            // Sorted, since the Dictionary's enumeration order is not what is being checked.
            Assert.Equal(new[] { "Exterior", "Interior", "Shaft" }, definition.Classifications.Keys.OrderBy(name => name));
            ZoneStyle style = (ZoneStyle)transaction.GetObject(idStyle, OpenMode.ForRead);
            Assert.Equal(idStyle, new DictionaryZoneStyle(plan.Db).GetAt("SIS"));
            Assert.True(style.IsLocked);
            Assert.Equal("Zone style of the SIS (SS 21054) space offset standard", style.Description);
            Assert.NotNull(style.Translator);
            Assert.True(plan.Standard.IsStandardType(idDefinition));
            Assert.True(plan.Standard.IsStandardType(idStyle));
            // A style the standard did not make answers false, so IsStandardType tells the
            // standard's own style and definition apart from others.
            Assert.False(plan.Standard.IsStandardType(plan.Add(new ZoneStyle())));
        }

        [Fact]
        public void AnUnlockedSisZoneStyleAlreadyInTheDrawingIsLockedAndReused()
        {
            Database db = new Database();
            ZoneStyle existing = new ZoneStyle();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                new DictionaryZoneStyle(db).AddNewRecord("SIS", existing);
                transaction.AddNewlyCreatedDBObject(existing, true);
                transaction.Commit();
            }

            Standard standard = new Standard();
            standard.Load();
            // The committed style has been closed, and its IsLocked setter throws unless the
            // object is open for write, so locking it means the standard reopens it for write.
            standard.OpenDrawing(db, true);

            Assert.Equal(existing.ObjectId, standard.ZoneStyleId(db));
            Assert.True(existing.IsLocked);
            Assert.NotNull(existing.Translator);
        }

        [Fact]
        public void ADestroyedDrawingIsForgottenAndANewDrawingGetsItsOwn()
        {
            Standard standard = new Standard();
            // Load is never called here; in this stub OpenDrawing only runs InitDatabase.
            WeakReference destroyed = OpenAndDestroy(standard);
            // Collect, wait for finalizers, collect again: if the standard still held the
            // destroyed drawing after its DatabaseToBeDestroyed event, the weak reference would
            // stay alive.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(destroyed.IsAlive);

            Database next = new Database();
            standard.OpenDrawing(next, true);
            // The zone style and definition ids come from the new drawing, so nothing of the
            // destroyed drawing's state is handed back.
            Assert.Same(next, standard.ZoneStyleId(next).Database);
            Assert.Same(next, standard.Classification(next).ClassificationDefinitionID.Database);
        }

        /// <summary>
        /// NoInlining keeps the drawing a local of this method alone, so once it returns no frame
        /// of the test refers to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference OpenAndDestroy(Standard standard)
        {
            Database db = new Database();
            standard.OpenDrawing(db, true);
            db.Dispose();
            return new WeakReference(db);
        }
    }
}
