// Plays the host's part, AutoCAD Architecture, on the stand-in in stubs/: it loads the SIS standard, opens a drawing
// in metres with it, draws two rooms, a shaft and a terrace, and prints what the standard's rules answer for each space.
using System;
using System.Collections.Generic;
using Autodesk.Aec;
using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.SpaceOffsetRulesManager;
using Autodesk.Aec.Structural.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Standard = AecSpaceOffsetStandardSIS.AecSpaceOffsetStandardSIS;

Standard standard = new Standard();
standard.Load();

Database db = new Database();
ObjectId Add(DBObject obj)
{
    using Transaction transaction = db.TransactionManager.StartTransaction();
    // Adding the object through a transaction gives it an ObjectId in the drawing; the object is
    // added with true, as a false flag would leave it out.
    transaction.AddNewlyCreatedDBObject(obj, true);
    // Commit must come first: without it the using block would dispose the transaction, which
    // aborts it, takes the new object out of the drawing and leaves its ObjectId null.
    transaction.Commit();
    return obj.ObjectId;
}
using (Transaction transaction = db.TransactionManager.StartTransaction())
{
    ((DrawingSetupVariables)transaction.GetObject(DrawingSetupVariables.GetInstance(db, true), OpenMode.ForWrite)).LinearUnit = BuiltInUnit.Meter;
    transaction.Commit();
}
standard.OpenDrawing(db, true);
Console.WriteLine($"Standard {standard.Name}");

// The profile gets the four corners in the order (x0,y0), (x1,y0), (x1,y1), (x0,y1); Rect(0, 0, 4,
// 3) is the 4 × 3 m outline of Room 1.
Profile Rect(double x0, double y0, double x1, double y1) => new Profile(x0, y0, x1, y0, x1, y1, x0, y1);
Dictionary<ObjectId, string> names = new Dictionary<ObjectId, string>();
Dictionary<ObjectId, Profile> profiles = new Dictionary<ObjectId, Profile>();
ObjectId Space(string name, string type, Profile profile, SpaceGeometryType geometry)
{
    Space space = new Space { BaseProfile = profile, GeometryType = geometry, CeilingHeight = 2.6 };
    space.Classifications[standard.Classification(db).ClassificationDefinitionID] = type;
    ObjectId id = Add(space);
    names[id] = name;
    profiles[id] = profile;
    return id;
}
ObjectId Named(string name, DBObject obj) { ObjectId id = Add(obj); names[id] = name; return id; }

ObjectId room1 = Space("Room 1", "Interior", Rect(0, 0, 4, 3), SpaceGeometryType.Volumetric);
ObjectId room2 = Space("Room 2", "Interior", Rect(4.2, 0, 8, 3), SpaceGeometryType.TwoDimensional);
ObjectId shaft = Space("Shaft", "Shaft", Rect(8.2, 0, 9.2, 1), SpaceGeometryType.TwoDimensional);
ObjectId terrace = Space("Terrace", "Exterior", Rect(0, -2.3, 8.2, -0.3), SpaceGeometryType.TwoDimensional);
ObjectId wall = Named("0.2 m wall", new Wall { Width = 0.2, Footprint = Rect(4, 0, 4.2, 3) });
ObjectId door = Named("1.6 m door", new Door { Width = 1.6 });
ObjectId shaftWall = Named("shaft wall", new Wall { Width = 0.2, Footprint = Rect(8, 0, 8.2, 3) });
ObjectId outerWall = Named("outer wall", new Wall { Width = 0.3, Footprint = Rect(0, -0.3, 8.2, 0) });
ObjectId column = Named("column", new Member { MemberType = MemberType.COLUMN, Footprint = Rect(1, 1, 1.3, 1.3) });
// The zone is added after both rooms, so the ids it holds already name objects in the drawing.
Zone zone = new Zone { StyleId = standard.ZoneStyleId(db) };
zone.Contents.AddRange(new[] { room1, room2 });
Add(zone);

// What bounds each space, and the space on the other side, as the host finds them.
(ObjectId Space, (ObjectId Object, ObjectId AdjSpace)[] Bounds)[] spaces =
{
    (room1, new[] { (wall, room2), (outerWall, terrace), (column, default(ObjectId)) }),
    (room2, new[] { (wall, room1), (shaftWall, shaft), (outerWall, terrace) }),
    (shaft, new[] { (shaftWall, room2) }),
    (terrace, new[] { (outerWall, room1), (outerWall, room2) }),
};
foreach ((ObjectId id, (ObjectId Object, ObjectId AdjSpace)[] bounds) in spaces)
{
    Console.WriteLine($"{names[id]} ({standard.Classification(db).GetClassificationName(id)})");
    foreach ((string area, AecSpaceOffsetRules rules) in new[] { ("Net", standard.NetRules()), ("Usable", standard.UsableRules()), ("Gross", standard.GrossRules()) })
    {
        // A rule set may have no space rule, and then that step is skipped.
        if (rules.SpaceRule != null)
        {
            AecSpaceRuleResult result = rules.SpaceRule.Apply(id);
            // A boundary is asked for only when the space rule answers something other than None;
            // its area is printed with at most two decimals.
            string boundary = result == AecSpaceRuleResult.None ? "" : $", boundary {rules.SpaceRule.GetBoundary(id, profiles[id]).Area(0.01):0.##} m²";
            Console.WriteLine($"  {area} space rule: {result}{boundary}");
        }
        foreach (AecSpaceVoidRule rule in rules.SpaceVoidRules)
        {
            Console.WriteLine($"  {area} void rule {rule.GetType().Name}: {rule.Apply(id, new Ring()).VoidType}");
        }
        foreach ((ObjectId obj, ObjectId adjSpace) in bounds)
        {
            List<string> answers = new List<string>();
            foreach (AecBoundingAdjacencyRule rule in rules.BoundingAdjacencyRules)
            {
                AecSpaceOffsetInfo info = rule.Apply(id, obj, adjSpace);
                // A vertical offset is shown only when it is not zero.
                answers.Add($"{info.OffsetType}" + (info.VerticalOffset != 0.0 ? $" {info.VerticalOffset} m up" : ""));
            }
            foreach (AecBoundingOpeningRule rule in rules.BoundingOpeningRules)
            {
                // The opening rules are asked only about the wall between the rooms, with the door
                // as the opening, so other bounds get no door answer.
                if (obj == wall) answers.Add($"door {rule.Apply(id, adjSpace, obj, door).OpeningType}");
            }
            foreach (AecBoundingObjectRule rule in rules.BoundingObjectRules)
            {
                answers.Add(rule.Apply(id, obj) ? "included" : "left out");
            }
            Console.WriteLine($"  {area} {names[obj]}, {(adjSpace.IsNull ? "no space" : names[adjSpace])} beyond: {string.Join(", ", answers)}");
        }
    }
}

// Dispose raises DatabaseToBeDestroyed as the host does when it closes a drawing; it does not
// clear the drawing's objects.
db.Dispose();
