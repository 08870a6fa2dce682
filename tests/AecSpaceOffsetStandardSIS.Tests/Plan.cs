/*
 * Builds the test drawing and keeps the ids of everything in it for the rule tests. The
 * constructor sets the drawing's unit, loads the standard and opens the drawing with it before
 * adding any space or zone, because every space is classified under the standard's definition for
 * this drawing and the SIS zones use the zone style the standard gives it. Each object goes in
 * through its own committed transaction, and disposing the plan disposes the drawing.
 */
using System;
using Autodesk.Aec;
using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.SpaceOffsetRulesManager;
using Autodesk.Aec.Structural.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using Standard = AecSpaceOffsetStandardSIS.AecSpaceOffsetStandardSIS;

namespace AecSpaceOffsetStandardSIS.Tests
{
    // Plays the host: one drawing on the stand-in, opened with a loaded SIS standard, holding the spaces and objects
    // that the rule tests ask about. Sizes are given in metres and drawn in the drawing's unit.
    // Zones: A, B, Shaft and a zone of another style holding Nested are in one SIS zone; C is in a second SIS zone;
    // Nested and C share a zone of the other style; the rest are in none.
    public sealed class Plan : IDisposable
    {
        public readonly Standard Standard = new Standard();
        public readonly Database Db = new Database();
        public readonly ObjectId A, B, C, D, Nested, Exterior, Shaft, LoneShaft, Low, Narrow;
        public readonly ObjectId ThinWall, ThickWall, FreeThinWall, FreeThickWall, FreeColumn, Column, Mass, Beam, Block, Stair;
        public readonly ObjectId Door, NarrowDoor, Opening;
        private readonly double scale;

        public Plan() : this(BuiltInUnit.Meter) { }

        internal Plan(BuiltInUnit unit)
        {
            // Drawing units per metre: 1 for Meter and 1000 for Millimeter, so Rect(0, 0, 0.5, 3)
            // draws Narrow as 500 by 3000 in a millimetre drawing.
            scale = AecSpaceOffsetStandard.ConvertUnit(BuiltInUnit.Meter, unit, 1.0);
            using (Transaction transaction = Db.TransactionManager.StartTransaction())
            {
                ((DrawingSetupVariables)transaction.GetObject(DrawingSetupVariables.GetInstance(Db, true), OpenMode.ForWrite)).LinearUnit = unit;
                transaction.Commit();
            }
            Standard.Load();
            Standard.OpenDrawing(Db, true);

            A = Space("Interior", geometry: SpaceGeometryType.Volumetric);
            B = Space("Interior");
            C = Space("Interior");
            D = Space("Interior");
            Nested = Space("Interior");
            Exterior = Space("Exterior");
            Shaft = Space("Shaft");
            LoneShaft = Space("Shaft");
            Low = Space("Interior", ceiling: 1.8, geometry: SpaceGeometryType.Volumetric);
            Narrow = Space("Interior", width: 0.5, geometry: SpaceGeometryType.Volumetric);

            // Every space covers x 0 to 4 and y 0 to 3 unless narrowed; ThinWall, ThickWall,
            // Column and Mass lie outside that rectangle on its edges or beyond, while
            // FreeThinWall, FreeThickWall, FreeColumn and Beam lie wholly inside it.
            ThinWall = Add(new Wall { Width = 0.2 * scale, Footprint = Rect(4, 0, 4.2, 3) });
            ThickWall = Add(new Wall { Width = 0.4 * scale, Footprint = Rect(-0.4, 0, 0, 3) });
            FreeThinWall = Add(new Wall { Width = 0.1 * scale, Footprint = Rect(1, 0.5, 3, 0.6) });
            FreeThickWall = Add(new Wall { Width = 0.4 * scale, Footprint = Rect(1, 2, 3, 2.4) });
            FreeColumn = Add(new Member { MemberType = MemberType.COLUMN, Footprint = Rect(1, 1, 1.3, 1.3) });
            Column = Add(new Member { MemberType = MemberType.COLUMN, Footprint = Rect(-0.3, 1, 0, 1.3) });
            Mass = Add(new MassElement { Footprint = Rect(4, 1, 4.5, 1.5) });
            Beam = Add(new Member { MemberType = MemberType.BEAM, Footprint = Rect(0, 2.8, 4, 3) });
            Block = Add(new MultiViewBlockReference());
            Stair = Add(new Stair());
            Door = Add(new Door { Width = 1.6 * scale });
            NarrowDoor = Add(new Door { Width = 1.2 * scale });
            Opening = Add(new Opening { Width = 1.6 * scale });

            ObjectId sis = Standard.ZoneStyleId(Db);
            ObjectId otherStyle = Add(new ZoneStyle());
            // The zone holding Nested is made before the SIS zone that lists it, since inner's id
            // is only known once that zone has been added.
            ObjectId inner = Zone(otherStyle, Nested);
            Zone(otherStyle, Nested, C);
            Zone(sis, A, B, Shaft, inner);
            Zone(sis, C);
        }

        public ObjectId Add(DBObject obj)
        {
            using (Transaction transaction = Db.TransactionManager.StartTransaction())
            {
                // AddNewlyCreatedDBObject gives the object its id; without the Commit, disposing
                // the transaction would abort it and take the object back out of the drawing.
                transaction.AddNewlyCreatedDBObject(obj, true);
                transaction.Commit();
            }
            return obj.ObjectId;
        }

        /// <summary>
        /// Corners go counterclockwise from (x0, y0), each scaled to the drawing's unit; the
        /// Profile constructor unions them into one region.
        /// </summary>
        public Profile Rect(double x0, double y0, double x1, double y1) =>
            new Profile(x0 * scale, y0 * scale, x1 * scale, y0 * scale, x1 * scale, y1 * scale, x0 * scale, y1 * scale);

        /// <summary>
        /// The usable rule set's first adjacency rule, called with the same argument order as the
        /// rule itself.
        /// </summary>
        public AecSpaceOffsetInfo Usable(ObjectId idSpace, ObjectId idObject, ObjectId idAdjSpace) =>
            Standard.UsableRules().BoundingAdjacencyRules[0].Apply(idSpace, idObject, idAdjSpace);

        private ObjectId Space(string type, double width = 4, double ceiling = 2.5, SpaceGeometryType geometry = SpaceGeometryType.TwoDimensional)
        {
            Space space = new Space { BaseProfile = Rect(0, 0, width, 3), CeilingHeight = ceiling * scale, GeometryType = geometry };
            // The key is the definition that the standard holds for Db after OpenDrawing; the type
            // is one of Interior, Exterior or Shaft.
            space.Classifications[Standard.Classification(Db).ClassificationDefinitionID] = type;
            return Add(space);
        }

        private ObjectId Zone(ObjectId idStyle, params ObjectId[] contents)
        {
            Zone zone = new Zone { StyleId = idStyle };
            zone.Contents.AddRange(contents);
            return Add(zone);
        }

        public void Dispose() => Db.Dispose();
    }
}
