using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;

using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.Modeler;
using Autodesk.Aec.Structural.DatabaseServices;
using Autodesk.Aec.SpaceOffsetRulesManager;

using acDbServ = Autodesk.AutoCAD.DatabaseServices;
using acGeom = Autodesk.AutoCAD.Geometry;

namespace AecSpaceOffsetStandardSIS
{
    // This is the main class.
    // It inherits from the AecSpaceOffsetStandard abstract class.
    public class AecSpaceOffsetStandardSIS : AecSpaceOffsetStandard
    {

        #region Private class fields

        /// <summary>
        /// Loaded from the embedded resources of this assembly; "Name", "Classification", "Zone"
        /// and "ZoneDescription" are read from it, so the zone style name depends on the product
        /// culture.
        /// </summary>
        private ResourceManager         resourceManager;
        private CultureInfo             cultureInfo;
        /// <summary>
        /// One classification per open database. Entries are removed in DatabaseToBeDestroyed so a
        /// destroyed database never keeps an entry here.
        /// </summary>
        private Dictionary<acDbServ.Database, AecSpaceOffsetClassification> classifications = new Dictionary<acDbServ.Database,AecSpaceOffsetClassification>();
        
        /// <summary>
        /// Created only when the first zone style is created or found. After that it is shared by
        /// the zone styles of every database.
        /// </summary>
        private DictionaryRecordNameTranslator zoneStyleTranslator;
        /// <summary>
        /// Passed by ref to AecSpaceOffsetClassification.Init, so one translator instance is shared
        /// by the classifications of all databases.
        /// </summary>
        private DictionaryRecordAlternateNameTranslator classificationTranslator;
        private Dictionary<acDbServ.Database, acDbServ.ObjectId> zoneStyleIds = new Dictionary<acDbServ.Database,acDbServ.ObjectId>();

        /// <summary>
        /// A single delegate instance is used for both the classification and zone style
        /// subscriptions, and its handler clears both dictionaries.
        /// </summary>
        private EventHandler mDatabaseToBeDestroyedEventHandler = null;

        #endregion

        #region Constructor
 
        public AecSpaceOffsetStandardSIS()
        {
            // Resources are read in the product's language (ProductLcid) rather than the thread
            // culture; true lets user overrides of that culture apply.
            cultureInfo         = new CultureInfo(Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.ProductLcid, true);
            resourceManager     = new ResourceManager("AecSpaceOffsetStandardSIS.AecSpaceOffsetStandardSISProperties", Assembly.GetExecutingAssembly());
            
            SetName(resourceManager.GetString("Name", cultureInfo));
            zoneStyleTranslator = null;
            classificationTranslator = null;
        }

        #endregion

        #region Classification

        /// <summary>
        /// Creates the classification lazily when the database was not seen through InitDatabase.
        /// It is then treated as current.
        /// </summary>
        public AecSpaceOffsetClassification Classification(acDbServ.Database database)
        {
            if (!classifications.ContainsKey(database))
            {
                initClassification(database, true);
            }		
            // If Init returned false nothing was stored, so this lookup throws
            // KeyNotFoundException.
            return classifications[database];
        }
        
        /// <summary>
        /// Does nothing for a database that already has a classification, so repeated InitDatabase
        /// calls keep the first one.
        /// </summary>
        private void initClassification(acDbServ.Database database, bool isCurrent)
        {
            if (classifications.ContainsKey(database))
            {
                return;
            }
            
            AecSpaceOffsetClassification classification = new AecSpaceOffsetClassification();
            if (classification.Init(database, Assembly.GetExecutingAssembly(), cultureInfo, "AecSpaceOffsetStandardSIS.AecSpaceOffsetStandardSISClassifications", "SpaceType_SIS", resourceManager.GetString("Classification", cultureInfo), ref classificationTranslator, isCurrent))
            {		
                classifications.Add(database, classification);
            }
        
            // Register to hear when this database is about to be deleted so we can remove our
            // now invalid database from our dictionary.
            if (mDatabaseToBeDestroyedEventHandler == null)
            {
                mDatabaseToBeDestroyedEventHandler = new EventHandler(DatabaseToBeDestroyed);
            }
            database.DatabaseToBeDestroyed += mDatabaseToBeDestroyedEventHandler;
        }
        
        private void removeClassification(acDbServ.Database database)
        {
            if (classifications.ContainsKey(database))
            {
                classifications.Remove(database);
            }
        }

        #endregion

        #region Zone Style

        /// <summary>
        /// Creates or finds the zone style on first use, so calling this on a database can add a
        /// locked style to it.
        /// </summary>
        public acDbServ.ObjectId ZoneStyleId(acDbServ.Database database)
        {
            if ( !zoneStyleIds.ContainsKey(database))
            {
                initZoneStyle(database);
            }
            // If the named record exists but is not a ZoneStyle, no id is stored and this lookup
            // throws KeyNotFoundException.
            return zoneStyleIds[database] ;
        }
        
        /// <summary>
        /// Finds the zone style by its localized name or creates it. Either way the style ends up
        /// locked and has a translator.
        /// </summary>
        private void initZoneStyle(acDbServ.Database database)
        {		
            if (zoneStyleIds.ContainsKey(database))
            {
                return;
            }
            
            using (acDbServ.Transaction transaction = database.TransactionManager.StartTransaction())
            {
                try
                {
                    string zoneStyleName = resourceManager.GetString("Zone", cultureInfo);
                    
                    Autodesk.Aec.Arch.DatabaseServices.DictionaryZoneStyle dictionaryZoneStyle = new Autodesk.Aec.Arch.DatabaseServices.DictionaryZoneStyle(database);
                    if (dictionaryZoneStyle != null)
                    {
                        if (!dictionaryZoneStyle.Has(zoneStyleName, transaction))
                        {
                            // Doesn't exist yet, lets create it
                            string zoneStyleDescription = resourceManager.GetString("ZoneDescription", cultureInfo);
                            
                            Autodesk.Aec.Arch.DatabaseServices.ZoneStyle zoneStyle = new Autodesk.Aec.Arch.DatabaseServices.ZoneStyle();
                            // Standard settings and database defaults are applied before
                            // ExclusiveSpace, Description and IsLocked, so the explicit values are
                            // the ones kept.
                            zoneStyle.SetToStandard(database);
                            zoneStyle.SubSetDatabaseDefaults(database);
                            zoneStyle.ExclusiveSpace = true;
                            zoneStyle.Description = zoneStyleDescription;
                            zoneStyle.IsLocked = true;
                            // Adding the record to the dictionary gives the style its ObjectId.
                            // That is why the id is stored only after this call.
                            dictionaryZoneStyle.AddNewRecord(zoneStyleName, zoneStyle);
                            transaction.AddNewlyCreatedDBObject(zoneStyle, true);
    
                            // Set the new style in the styles list
                            zoneStyleIds.Add(database, zoneStyle.ObjectId);
                            if (zoneStyleTranslator == null)
                            {
                                zoneStyleTranslator = new DictionaryRecordNameTranslator();
                            }
                            zoneStyle.Translator = zoneStyleTranslator;
                        }
                        else
                        {
                            // Its already there, now just update my style list
                            acDbServ.ObjectId zoneStyleId = dictionaryZoneStyle.GetAt(zoneStyleName);
                            // Opened ForRead; UpgradeOpen below is needed before the lock flag can
                            // be written.
                            Autodesk.Aec.Arch.DatabaseServices.ZoneStyle zoneStyle = transaction.GetObject(zoneStyleId, acDbServ.OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.ZoneStyle;
                            if (zoneStyle != null)
                            {
                                zoneStyleIds.Add(database, zoneStyleId);
                            
                                // Insure the style is locked
                                if (!zoneStyle.IsLocked)
                                {
                                    zoneStyle.UpgradeOpen();
                                    zoneStyle.IsLocked = true;
                                }

                                // Translator
                                zoneStyleTranslator = zoneStyle.Translator;
                                if (zoneStyleTranslator == null)
                                {
                                    zoneStyleTranslator = new DictionaryRecordNameTranslator();
                                    zoneStyle.Translator = zoneStyleTranslator;
                                }                               
                            }
                        }
                        
                        // Register to hear when this database is about to be deleted so we can remove our
                        // now invalid database from our dictionary.
                        if (mDatabaseToBeDestroyedEventHandler == null)
                        {
                            mDatabaseToBeDestroyedEventHandler = new EventHandler(DatabaseToBeDestroyed);
                        }
                        database.DatabaseToBeDestroyed += mDatabaseToBeDestroyedEventHandler;
                    }
                          
                    // Commits the new or upgraded style. On any exception the transaction is
                    // aborted and the exception reaches the caller.
                    transaction.Commit();

                }
                catch (Exception)
                {
                    transaction.Abort();
                    throw;
                }
            }
        }
        
        private void removeZoneStyle(acDbServ.Database database)
        {
            if (zoneStyleIds.ContainsKey(database))
            {
                zoneStyleIds.Remove(database);
            }
        }

        #endregion
        
        #region AecSpaceOffsetStandard rule override

        protected override void InitRules()
        {
            // Net keeps shafts (removeShaft false), while Usable below removes them.
            NetRules().SetSpaceRule(new SpaceRuleOnePointNineMeters(this, false));
            NetRules().AppendBoundingOpeningRule(new BoundingOpeningRuleNet(this));
            NetRules().AppendBoundingAdjacencyRule(new BoundingAdjacencyRuleNet());

            // USABLE OFFSET OVERRIDE
            // Insert the rule for Usable Area Offset
            UsableRules().SetSpaceRule(new SpaceRuleOnePointNineMeters(this,true)); 
            UsableRules().AppendBoundingOpeningRule(new BoundingOpeningRuleUsable(this)); 
            UsableRules().AppendBoundingAdjacencyRule(new BoundingAdjacencyRuleUsable(this)); 

            // GROSS OFFSET OVERRIDE
            // Insert the rule for Gross Area Offset
            GrossRules().AppendSpaceVoidRule(new RemoveSpaceVoidsAcadRule());
            // The Acad rule is appended before the freestanding wall rule.
            GrossRules().AppendSpaceVoidRule(new RemoveSpaceVoidsFreestandingWallRule());
            GrossRules().AppendBoundingObjectRule(new BoundingObjectRuleGross());
            GrossRules().AppendBoundingAdjacencyRule(new BoundingAdjacencyRuleGross(this));        
        }
        
        /// <summary>
        /// Only the current database gets its zone style at initialisation. Other databases get it
        /// on their first ZoneStyleId call.
        /// </summary>
        protected override void InitDatabase(acDbServ.Database database, bool isCurrent)
        {
            initClassification(database, isCurrent);
            if (isCurrent)
            {
                initZoneStyle(database);
            }
        }

        /// <summary>
        /// Raised by each database this class subscribed to. Drops its cached classification and
        /// zone style id so stale ids are never returned.
        /// </summary>
        private void DatabaseToBeDestroyed(object sender, EventArgs e)
        {
            acDbServ.Database database = (acDbServ.Database)sender;
            removeClassification(database);
            removeZoneStyle(database);
        }

        #endregion
       
        #region Standard specific functions

        /// <summary>
        /// Any object that is not a Member returns false, as does any Member that is not a column.
        /// </summary>
        public bool IsColumn(acDbServ.ObjectId idObject)
        {
            bool bIsColumn = false;
            acDbServ.Database database = idObject.Database;
            using (acDbServ.Transaction trans = database.TransactionManager.StartTransaction())
            {
                Member member = trans.GetObject(idObject, acDbServ.OpenMode.ForRead) as Member;
                if (member != null)
                {
                    MemberType type = member.MemberType;
                    if( type == MemberType.COLUMN )
                    {
                        bIsColumn = true;
                    }
                }
                trans.Commit();
            }
            return bIsColumn;      
        }
   

        // Recursively gather a collection of all the owners for the provided object ID
        private void OwnerZones(ObjectId idObject, ObjectIdCollection ownerZones)
        {
            ObjectIdCollection zones = Autodesk.Aec.Arch.DatabaseServices.Zone.OwnerZones(idObject);
            foreach (ObjectId idZone in zones)
            {
                if (!ownerZones.Contains(idZone))
                {
                    ownerZones.Add(idZone);
                }
                OwnerZones(idZone, ownerZones);
            }
        }

        // Return a collection of the object IDs of zones which reference the given space
        // If SISZonesOnly == true, return only references to SIS zone styles
        // If setStatus == true, return true if at least one of the references is to an SIS zone style
        private ObjectIdCollection FindAllSpaceParentZones(acDbServ.ObjectId idSpace, bool SISZonesOnly, ref bool setStatus)
        {
            ObjectIdCollection ownerZones = new ObjectIdCollection();
            if (idSpace.IsNull)
            {
                return ownerZones;
            }

            // Converts the AutoCAD id into the ObjectId type that Zone.OwnerZones takes.
            OwnerZones(new ObjectId(idSpace), ownerZones);
            if (SISZonesOnly)
            {
                ObjectIdCollection SISZones = new ObjectIdCollection();
                using (acDbServ.Transaction trans = idSpace.Database.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId idZone in ownerZones)
                    {
                        Autodesk.Aec.Arch.DatabaseServices.Zone zone = trans.GetObject(idZone.Id, acDbServ.OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.Zone;
                        // Only zones whose style is this standard's zone style are kept. This call
                        // can create that style in the space's database.
                        if (zone != null && zone.StyleId == ZoneStyleId(idSpace.Database))
                        {
                            SISZones.Add(idZone);
                        }
                    }
                    trans.Commit();
                }
                if (setStatus)
                {
                    setStatus = SISZones.Count > 0;
                }
                return SISZones;
            }

            // In the unfiltered case the status is found by stopping at the first SIS zone, and
            // the full owner set is still returned.
            if (setStatus)
            {
                setStatus = false;
                using (acDbServ.Transaction trans = idSpace.Database.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId idZone in ownerZones)
                    {
                        Autodesk.Aec.Arch.DatabaseServices.Zone zone = trans.GetObject(idZone.Id, acDbServ.OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.Zone;
                        if (zone != null && zone.StyleId == ZoneStyleId(idSpace.Database))
                        {
                            setStatus = true;
                            break;
                        }
                    }
                    trans.Commit();
                }
            }

            return ownerZones;
        }

        // This utility function can return:
        //  - the status of areSpacesInSameZone
        //  - the status of this space being touched by at least one sis zone
        //  - the status of the adjacent space being touched by at least one sis zone
        // If SISZonesOnly is true, only SIS zones are taken into account
        public bool AreSpacesInSameZone(acDbServ.ObjectId idSpace, acDbServ.ObjectId idAdjacentSpace, bool SISZonesOnly, bool getSISZoneStatus, out bool thisSpaceStatus, out bool adjSpaceStatus)
        {
            // If the input parameter are not allowed return an invalid condition.
            if (idSpace.IsNull || idAdjacentSpace.IsNull)
            {
                thisSpaceStatus = false;
                adjSpaceStatus = false;
                return false;
            }

            // Initialize the status passed back from the caller
            thisSpaceStatus = getSISZoneStatus;
            adjSpaceStatus = getSISZoneStatus;

            // Find all the parent zones of specified spaces
            ObjectIdCollection thisSpaceZones = FindAllSpaceParentZones(idSpace, SISZonesOnly, ref thisSpaceStatus);
            ObjectIdCollection otherSpaceZones = FindAllSpaceParentZones(idAdjacentSpace, SISZonesOnly, ref adjSpaceStatus);

            // if neither space has owner zones, the answer to the main question is "yes"
            if (thisSpaceZones.Count == 0 && otherSpaceZones.Count == 0)
            {
                return true;
            }

            // Look through lists of owner zone IDs for a match
            foreach (ObjectId id in thisSpaceZones)
            {
                if (otherSpaceZones.Contains(id))
                {
                    // Found a match, return true
                    return true;
                }
            }

            // No matches. Return false
            return false;
        }


        // Convert a metric value to a value that is in same units type as the current drawing
        public static double convertToCurrentDbUnitType(acDbServ.Database db, acDbServ.Transaction transaction, double metricValue)
        {
            // Null arguments or missing drawing setup variables raise NullReferenceException
            // rather than returning a default.
            if (db == null || transaction == null)
            {
                throw new NullReferenceException();
            }
            acDbServ.ObjectId idDrawingSetup = Autodesk.Aec.ApplicationServices.DrawingSetupVariables.GetInstance(db, false);
            Autodesk.Aec.ApplicationServices.DrawingSetupVariables drawingSetup = transaction.GetObject(idDrawingSetup, acDbServ.OpenMode.ForRead) as Autodesk.Aec.ApplicationServices.DrawingSetupVariables;
            if (drawingSetup == null)
            {
                throw new NullReferenceException();
            }
            return ConvertUnit(Autodesk.Aec.BuiltInUnit.Meter, drawingSetup.LinearUnit, metricValue);
        }

        // Convert a value in the units of the current drawing to a metric value
        public double convertToMetric(acDbServ.Database db, acDbServ.Transaction transaction, double currentDbUnitValue)
        {
            if (db == null || transaction == null)
            {
                throw new NullReferenceException();
            }
            acDbServ.ObjectId idDrawingSetup = Autodesk.Aec.ApplicationServices.DrawingSetupVariables.GetInstance(db, false);
            Autodesk.Aec.ApplicationServices.DrawingSetupVariables drawingSetup = transaction.GetObject(idDrawingSetup, acDbServ.OpenMode.ForRead) as Autodesk.Aec.ApplicationServices.DrawingSetupVariables;
            if (drawingSetup == null)
            {
                throw new NullReferenceException();
            }
            return ConvertUnit(drawingSetup.LinearUnit, Autodesk.Aec.BuiltInUnit.Meter, currentDbUnitValue);
        }

        // Return true if the given style is one of the ones standard to this standard
        // This function is called when user toggles "Standard Type" switch in the zone style dialog
        protected override bool IsStandardStyle(acDbServ.ObjectId idStyle)
        {
          // Either check can create the classification or zone style in that database as a side
          // effect.
          return (idStyle == Classification(idStyle.Database).ClassificationDefinitionID || 
                  idStyle == ZoneStyleId(idStyle.Database));
        }

        #endregion
    }  

    // Class override for the void detection rule under SIS standard.
    // It returns AecSpaceOffsetVoidType.Acad for every space.
    public class RemoveSpaceVoidsAcadRule : AecSpaceVoidRule
    {
        public RemoveSpaceVoidsAcadRule()
            : base()
        {
            // The Acad Rule automatically cover everything. 
            // No registration is required.
        }

        /// <summary>
        /// Every space is reported as an Acad void, whatever the ring.
        /// </summary>
        public override AecSpaceOffsetVoidInfo Apply(acDbServ.ObjectId idSpace, Ring ring)
        {
            return new AecSpaceOffsetVoidInfo(AecSpaceOffsetVoidType.Acad);
        }
    }



    // A Rule Override which uses inner cut to remove free standing walls
    public class RemoveSpaceVoidsFreestandingWallRule : AecSpaceVoidRule
    {
        public RemoveSpaceVoidsFreestandingWallRule()
            : base()
        {
            // Initialize all types that freestanding by free standing walls
            RegisterType(typeof(Autodesk.Aec.Arch.DatabaseServices.Wall));
        }

        public override AecSpaceOffsetVoidInfo Apply(acDbServ.ObjectId idSpace, Ring ring)
        {
            return new AecSpaceOffsetVoidInfo(AecSpaceOffsetVoidType.FreestandingWall);
        }
    }


    // This is the Space Rule override for Net and Usable offsets.
    // It returns None for shafts (when removeShaft is set) and for volumetric spaces
    // with a ceiling height below 1.9 meters.
    // Otherwise, volumetric spaces return OffsetUniform and all other spaces return Process.
    public class SpaceRuleOnePointNineMeters : AecSpaceRule
    {
        private AecSpaceOffsetStandardSIS standard;
        private bool mRemoveShaft;
        
        #region Constructor

        public SpaceRuleOnePointNineMeters(AecSpaceOffsetStandardSIS standardSIS, bool removeShaft)
            :base()
        {
            standard = standardSIS;
            mRemoveShaft = removeShaft;
        }
       
        #endregion
        
        #region AecSpaceRule override

        /// <summary>
        /// A null id or a Shaft classification returns None before the space is opened.
        /// </summary>
        public override AecSpaceRuleResult Apply(acDbServ.ObjectId idSpace)
        {
            // return Nothing if the provided space is null
            if (idSpace.IsNull)
            {
                return AecSpaceRuleResult.None;
            }

            if (mRemoveShaft)
            {
                string classification = standard.Classification(idSpace.Database).GetClassificationName(idSpace);
                // Exact, case-sensitive match on the classification name.
                if (classification == "Shaft")
                {
                    return AecSpaceRuleResult.None;
                }
            }
            
            // Stays Process for non-volumetric spaces, and also when any step below throws,
            // because exceptions here are swallowed.
            AecSpaceRuleResult result = AecSpaceRuleResult.Process;
            acDbServ.Database database = idSpace.Database;
            using (acDbServ.Transaction trans = database.TransactionManager.StartTransaction())
            {
                try
                {
                    // We may throw if a legal id was not provided
                    Autodesk.Aec.Arch.DatabaseServices.Space space = trans.GetObject(idSpace, acDbServ.OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.Space;
                    if (space == null)
                    {               
                        throw new ArgumentException();
                    }

                    if ( space.GeometryType == Autodesk.Aec.Arch.DatabaseServices.SpaceGeometryType.Volumetric )
                    {
                        // Compute the minimum allowable value to process
                        double onePointNineMeters = AecSpaceOffsetStandardSIS.convertToCurrentDbUnitType(database, trans, 1.9);
                        // The comparison is strict. A ceiling of exactly 1.9 m returns
                        // OffsetUniform, while 1.89 m returns None.
                        if (space.CeilingHeight < onePointNineMeters)
                        {
                            result = AecSpaceRuleResult.None;
                        }
                        else
                        {
                            result = AecSpaceRuleResult.OffsetUniform;
                        }
                    }
                    trans.Commit();
                }
                catch (Exception) 
                {
                    trans.Abort();
                }      
            }
            return result;
        }

        // Ensure that the boundary of the Usable and Gross areas are computed to a height of 1.9 meters
        public override Profile GetBoundary(acDbServ.ObjectId idSpace, Profile profile)
        {
            
            if (profile == null)
            {
                return profile;
            }

            // The argument to Area is a tolerance. Any profile with area of zero or less is
            // returned unchanged.
            if (profile.Area(.01) <= 0.0)
            {
                return profile;
            }
            
            acDbServ.Database database = idSpace.Database;
            using (acDbServ.Transaction trans = database.TransactionManager.StartTransaction())
            {
                try
                {
                    Autodesk.Aec.Arch.DatabaseServices.Space space = trans.GetObject(idSpace, acDbServ.OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.Space;
                    double onePointNineMeters = AecSpaceOffsetStandardSIS.convertToCurrentDbUnitType(database, trans, 1.9);
                    Body body = space.GetBody(Autodesk.Aec.Arch.DatabaseServices.SpaceProfileType.Ideal);
                    // The slice is taken at 1.9 m in drawing units, for example 1900 in a
                    // millimetre drawing. If no slice is produced, the throw below aborts and
                    // rethrows.
                    Profile sliceProfile = Utility.GetBodySlice(body, onePointNineMeters, false);

                    if (sliceProfile == null)
                    {
                        throw new Exception();
                    }

                    // Compute the inner profile having the buffer approach
                    Profile innerProfile = sliceProfile.OffsetUniform(AecSpaceOffsetStandardSIS.convertToCurrentDbUnitType(database, trans, -0.3));

                    if ((innerProfile == null) || (innerProfile.Area(.01) <= 0.0))
                    {
                        // Committed before returning because leaving the using block without a
                        // commit would abort the transaction.
                        trans.Commit();
                        if (innerProfile == null)
                        {
                            Profile pProfile = new Profile();
                            // Stops the managed wrapper from deleting the native profile, so the
                            // returned empty profile belongs to the caller.
                            Autodesk.AutoCAD.Runtime.Interop.SetAutoDelete(pProfile, false);
                            return pProfile;
                        } 
                        return innerProfile;
                    }

                    // Retain the total area computed with normally Offset In
                    innerProfile = sliceProfile.OffsetUniform(AecSpaceOffsetStandardSIS.convertToCurrentDbUnitType(database, trans, 0.6));

                    if (innerProfile == null)
                    {
                        throw new Exception();
                    }

                    // Uses the AEC angle and distance tolerances so that nearly coincident edges
                    // are treated as equal.
                    Profile intersection = profile.IntersectWith(innerProfile, new acGeom.Tolerance(Autodesk.Aec.Utility.EqualityUtility.AngleTolerance, Autodesk.Aec.Utility.EqualityUtility.DistanceTolerance));

                    if (intersection == null)
                    {
                        // An empty profile stands for "no usable boundary", so callers never
                        // receive null from this path.
                        intersection = new Profile();
                    }
                    trans.Commit();
                    return intersection;
                }
                catch (Exception) 
                {
                    // Unlike Apply, failures here are rethrown after aborting.
                    trans.Abort();
                    throw;
                }      
            }
        }
        #endregion
    }



    // This the basic Bounding Adjacency Rule Override for Gross.
    // This rule override is responsible for computing the offset rule between
    // the two spaces with the specified bounding object in between.  It is possible to have
    // the value of the idAdjSpace be Null in the case that the bounding object does not
    // have an adjacent space.  Such cases can occur with an exterior wall when looking from the
    // outside perspective.
    //
    // AecSpaceOffsetType.ConstantOffset will be returned if you want to offset the spaces
    // with the constant amount.  
    // AecSpaceOffsetType.NoOffset will be returned if you want to compute the spaces
    // such that the bounding object is included in one of the spaces.
    // AecSpaceOffsetType.InvalidOffset will be returned if you want to signal an invalid offset
    // rule.  You may want to use this in the cases that do not make sense in the current standard.
    public class BoundingAdjacencyRuleGross : AecBoundingAdjacencyRule
    {
        private AecSpaceOffsetStandardSIS standard;

        public BoundingAdjacencyRuleGross(AecSpaceOffsetStandardSIS standardSIS)
        :base()
        {
            standard = standardSIS;
        }

        public override AecSpaceOffsetInfo Apply(acDbServ.ObjectId idSpace, acDbServ.ObjectId idObject, acDbServ.ObjectId idAdjSpace)
        {
            // Empty strings stand for a missing space, so a null id never matches "Exterior".
            String classification = "";
            String adjClassification = "";

            if (!idSpace.IsNull)
            {
                classification = standard.Classification(idSpace.Database).GetClassificationName(idSpace);
            }

            if ( !idAdjSpace.IsNull )
            {
                adjClassification = standard.Classification(idAdjSpace.Database).GetClassificationName(idAdjSpace);
            }

            // 1. The Exterior spaces will always be computed with includes
            if ( classification == "Exterior" && adjClassification == "Exterior")
            {
                return new AecSpaceOffsetInfo(AecSpaceOffsetType.NoOffset);
            }

            // 2. If there is no adjacent space or the adjacent space is exterior, then use the constant offset
            if (idAdjSpace.IsNull || adjClassification == "Exterior")
            {
                return new AecSpaceOffsetInfo(AecSpaceOffsetType.ConstantOffset);
            }

            // 3. If the space is exterior and the Adjacent space is interior, then always offsetIn
            if ( classification == "Exterior")
            {
                return new AecSpaceOffsetInfo(AecSpaceOffsetType.OffsetIn);
            }

            // 4. Fall through case is always to include the object which is "IntToInt" under normal conditions
            return new AecSpaceOffsetInfo(AecSpaceOffsetType.NoOffset);
        }
    }



    // This rule override establishes a basic bounding object rule for gross offsets.
    // The bounding object is included unless it is a column, a mass element,
    // a multi-view block or a stair.
    public class BoundingObjectRuleGross : AecBoundingObjectRule
    {
        public BoundingObjectRuleGross()
        :base()
        {
	        // Updates this class to recognize all types in configuration file. 
	        // This step is necessary to ensure that derivative classes recognize this type.
            RegisterType(typeof(Autodesk.Aec.SpaceOffsetRulesManager.kAllTypes));
        }

        /// <summary>
        /// Returns true (include) unless the object is a column Member, a mass element, a
        /// multi-view block or a stair.
        /// </summary>
        public override bool Apply(acDbServ.ObjectId idSpace, acDbServ.ObjectId idObject)
        {
            bool include = true;
            acDbServ.Database database = idObject.Database;

            using (acDbServ.Transaction trans = database.TransactionManager.StartTransaction())
            {
                // A Member that is not a column falls through to the checks below and is included
                // unless one of them matches.
                Member column = trans.GetObject(idObject, acDbServ.OpenMode.ForRead) as Member;
                if( column != null)
                {
                    MemberType type = column.MemberType;
                    if( type == MemberType.COLUMN )
                    {
                        // Columns are not included in Gross.
                        include = false;
                    }
                }
                // Each check reopens the same object as a different type, and it is skipped once
                // an earlier check has excluded the object.
                if( include )
                {
                    // Exclude mass elements
                    Autodesk.Aec.DatabaseServices.MassElement me = trans.GetObject(idObject, acDbServ.OpenMode.ForRead) as Autodesk.Aec.DatabaseServices.MassElement;
                    if (me != null)
                    {
                        include = false;
                    }
                }
                if( include )
                {
                    // Exclude MVBlocks
                    Autodesk.Aec.DatabaseServices.MultiViewBlockReference mvbr = trans.GetObject(idObject, acDbServ.OpenMode.ForRead) as Autodesk.Aec.DatabaseServices.MultiViewBlockReference;
                    if (mvbr != null)
                    {
                        include = false;
                    }   
                }
                if( include )
                {
                    // Exclude Stairs
                    Autodesk.Aec.Arch.DatabaseServices.Stair s = trans.GetObject(idObject, acDbServ.OpenMode.ForRead) as Autodesk.Aec.Arch.DatabaseServices.Stair;
                    if ( s != null)
                    {
                        include = false;
                    }
                }
                trans.Commit();
            }
            return include;
        }
    }
}
