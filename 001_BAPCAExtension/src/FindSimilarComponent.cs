using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Controls.GPControls;
using dalraRa.GpFunctions;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace dalraRa.Analysis
{
	[Guid("CC7A94EF-57D1-4ee9-9D0D-8DB63A1E42BC")]
	[ComVisible(true)]
	public class FindSimilarComponent : BaseAnalysisComponent
	{
		private const string CATEGORY = "Analyses";
		private const string NAME = "Find Similar";
		private const string SUBCATEGORY = "Site Analysis";
		private const string PGUID = "CEB3356B-366F-447c-BB7F-D67DC3B7D801";

		private Bitmap bmp = null;
		private Bitmap largeBmp = null;

		#region [protected members]

		/// <summary>
        /// Shows Initial Page or not
		/// </summary>
		public bool FromWizard
		{
			set
			{
                m_fromWizard = value;
			}
		}

        protected bool m_fromWizard = true;

		#endregion

		private uint INDEX = 90;
		private string HINT = "";
		private string CAPTION = "Find Similar";

		public FindSimilarComponent()
		{
			HINT = RMW.GetStr("IDS_FINDSIMILAR_HINT", this);
            CAPTION = RMW.GetStr("IDS_FINDSIMILAR_CAPTION", this);
		}

		#region COM Registration Function(s)

		[ComVisible(false)]
		[ComRegisterFunction()]
		public static void RegisterFunction(Type t)
		{
			string keyCategories = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
			Microsoft.Win32.RegistryKey categories = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyCategories, true);
			if (categories != null)
			{
				categories.CreateSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
			}
		}

		[ComVisible(false)]
		[ComUnregisterFunction()]
		public static void UnregisterFunction(Type t)
		{
			string keyCategories = @"CLSID\{" + t.GUID.ToString() + @"}\Implemented Categories";
			Microsoft.Win32.RegistryKey categories = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyCategories, true);
			if (categories != null)
			{
				categories.DeleteSubKey("{4A1293D5-E7F3-4ac9-B342-412F8668C63F}");
			}
		}

		#endregion

		#region IBaseComponent Members

		public override int LoadBitmap
		{
			get
			{
				if (bmp == null)
				{
					string path = "dalraRa.Analysis.res.Analysis_Find_Similar_Rings.bmp";
					bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(path));
				}

				return bmp.GetHbitmap().ToInt32();
			}
		}

		/// <summary>
		/// Specifies the index of the component in the composite tree
		/// </summary>
		public override uint Index
		{
			get
			{
				return INDEX;
			}
		}

		/// <summary>
		/// Subcategory where the component will be teh subcategoryname
		/// </summary>
		public override string Subcategory
		{
			get
			{
				return SUBCATEGORY;
			}
		}

		/// <summary>
		/// Name of the component name
		/// </summary>
		public override string Name
		{
			get
			{
				return NAME;
			}
		}

		/// <summary>
		/// Category under which this component show up in the tree
		/// </summary>
		public override string Category
		{
			get
			{
				return CATEGORY;
			}
		}

		/// <summary>
		/// GUID of the parent component - "" or null if no parent
		/// </summary>
		public override string ParentGUID
		{
			get
			{
				return PGUID;
			}
		}

		/// <summary>
		/// Caption appearing besides the component when shown integrated
		/// into a form
		/// </summary>
		public override string Caption
		{
			get
			{
				return CAPTION;
			}
		}

		/// <summary>
		/// The hint or tool tip text
		/// </summary>
		public override string Hint
		{
			get
			{
				return HINT;
			}
		}

		/// <summary>
		/// Component bitmap (on case of ribbon size 16)
		/// </summary>
		public override int Bitmap
		{
			get
			{
				if (bmp == null)
				{
					bmp = LoadImage(@"dalraRa.Analysis.res.BusinessFindSimilar16.png");
				}

				return bmp.GetHbitmap().ToInt32();
			}
		}

		/// <summary>
		/// Component large bitmap (on case of ilenst size 32)
		/// </summary>
		public override int LargeBitmap
		{
			get
			{
				if (largeBmp == null)
				{
					largeBmp = LoadImage(@"dalraRa.Analysis.res.BusinessFindSimilar32.png");
				}

				return largeBmp.GetHbitmap().ToInt32();
			}
		}

		/// <summary>
		/// Preferred default name to be stored with the result item
		/// </summary>
		public override string DefaultItemName
		{
			get
			{
				return RMW.GetStr("IDS_FIND_SIMILAR_ITEM_NAME", this);
			}
		}

		public override bool Enabled
		{
			get
			{
				if (dalraRa.Common.GlobalProperties.OnlineTasksUseAltURL)
				{
					return true;
				}
				return dalraRa.Common.AGOUtilities.SignedInWithOrganizationalAccount || base.Enabled;
			}
		}

        /// <summary>
        /// This function is used to execute your feature. All relevant info such as the pnavigator and the input layers are stored in the resultProperties
        /// </summary>
        /// <param name="resultProperties">The most generic info is the log file and also the itemName;
        /// Usually the layerName and the pnavigator are store in the resultProperties too</param>
        /// <param name="wizardParams">Optional Parameters if this tool has a page in the wizard pages where the user sets some more
        /// optional functional parameters</param>
        /// <remarks>Use the resultProperties to get the parameters and wizardParams to set the parameters</remarks>
        public override void Execute(ESRI.ArcGIS.esriSystem.IPropertySet resultProperties, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams)
		{
			// Set wait cursor
			IMouseCursor mouseCursor = new MouseCursorClass();
			mouseCursor.SetCursor(2);
			try
			{
				string itemName, comments;
                bool bDeferTask;
                string taskName;
                bool executeOnline;

                GetBaseParams(resultProperties, out itemName, out comments, out bDeferTask, out taskName, out executeOnline);

                IBAProject project = Utilities.GetActiveProject(m_application);
                IBAFolder folder = project.AnalysesFolder;

                IBAFolderItem outItem = CreateAnalysisItem(itemName, folder);

                // DEFERRED execution
                if (bDeferTask)
                {
                    IGPFunction gpServerFunction = null;
                    IArray parameters = null;
                    Type type = Type.GetTypeFromProgID("dalraRa.Analysis.FindSimilarComponent");

                    // defer the new task
                    IBADeferredTaskItem bDeferredTaskItem = DeferTask(Utilities.GetActiveProject(m_application), taskName, itemName, TaskTypes.FindSimilar, type.GUID.ToString(), gpServerFunction, parameters, false);

                    // new task has been added to the Deferred tasks folder
                    bDeferredTaskItem.AddOutputToDisplay("CommonFunctionTool", "OutputFeatureClass");

                    // add all parameters to the output folderItem, this is to keep the state of the parameters for future use
                    try
                    {
                        outItem.Parameters = wizardParams;
                    }
                    catch
                    {
                    }

                    IBACategorizedItem categorizedItem = (IBACategorizedItem)outItem;
                    categorizedItem.ItemTypeCategory = SUBCATEGORY;
                    categorizedItem.ItemTypeName = NAME;

                    outItem.Comments = comments;
                    outItem.Save();

                    bool forceDefer = false;
                    try
                    {
                        forceDefer = (bool)GetProperty("FORCE DEFER", resultProperties);
                    }
                    catch
                    {
                    }

                    if (!forceDefer)
                    {
                        dalraRa.Common.Utilities.ShowMessage(GPFunctionUtilities.MSG_SUCCESSEFULL_DEFERED);
                    }
                    else
                    {
                        dalraRa.Common.Utilities.ShowMessage(GPFunctionUtilities.MSG_SUCCESSEFULL_MODIFIED_DEFERED);
                    }
                }
                else
                {
                    IVariantArray parameters = GetParametersForScript(resultProperties, outItem);
                    BAComponentProcess processor = new BAComponentProcess("FindSimilarScript", parameters);
                    processor.ComponentExecuted += (self, e) =>
                    {
                        if (e.GPResult.Status == esriJobStatus.esriJobSucceeded)
                        {
                            IApplication application = Utilities.GetApplicationObject() as IApplication;
                            if (!MultiLayerItemUtilities.AddItemToMap(itemName, folder, application))
                            {
                                MultiLayerItemUtilities.DeleteItem(itemName, folder, application);
                                Logger.Trace("Failed to create Analysis");
                            }
                        }
                    };

                    IBAComponentProcessor componentProcessor = ((IBAComponentManager)Utilities.GetBAExtension()).ComponentProcessor;
                    componentProcessor.Execute(processor);

                    // add all parameters to the output item, this is to keep the state of the parameters for future use
                    try
                    {
                        outItem.Parameters = wizardParams;
                    }
                    catch
                    {
                    }

                    IBACategorizedItem categorizedItem = (IBACategorizedItem)outItem;
                    categorizedItem.ItemTypeCategory = SUBCATEGORY;
                    categorizedItem.ItemTypeName = NAME;

                    outItem.Comments = comments;
                    outItem.Save();

                    if (!dalraRa.Common.MultiLayerItemUtilities.AddItemToMap(outItem, m_application))
                    {
                        dalraRa.Common.MultiLayerItemUtilities.DeleteItem(itemName, folder, m_application);
                        throw new dalraRa.Common.BAException("Failed to create Analysis");
                    }
                }
            }

			catch (dalraRa.Common.CancelException)
			{
				throw;
			}

			catch (System.Exception ex)
			{
                throw new dalraRa.Common.BAException("Failed to execute " + Name, ex);
			}

			finally
			{
				mouseCursor.SetCursor(0);
			}
        }

        /// <summary>
        /// This is used by FindSimilar GP Service to retrieve parameter set for the 
        /// 
        /// WARNING: If the list of parameters set here is changed the GP service
        /// or client, i.e. FindSimilarScript.py or this function should be altered accrodingly
        /// </summary>
        /// <param name="resultProperties"></param>
        /// <param name="folderItem"></param>
        /// <returns></returns>
        private IVariantArray GetParametersForScript(IPropertySet resultProperties, IBAFolderItem folderItem)
        {
            IVariantArray parameters = new VarArrayClass();

            // 1 - Find sites as
            IFeatureLayer masterLayer = (IFeatureLayer)GetProperty("FindSimilarSitesLayer", resultProperties);
            string masterLayerPath = DBUtilities.GetLayerOrFeatureClassPath(masterLayer);
            parameters.Add(masterLayerPath);

            // 2 - Master site Feature ID
            string masterSetOID = (string)GetProperty("FindSimilarMasterSiteFeatureID", resultProperties);
            parameters.Add(masterSetOID);

            // 3 - Full path of the result point feature class that was created by the last MRT
            string mrtPointLrPath = ((IBAMultiLayerItem)folderItem).MainLayerPath;
            string mrtPointFcPath = DBUtilitiesDesktop.GetMainFeatureClassPathByLayerPath(mrtPointLrPath);

            parameters.Add(mrtPointFcPath);

            // 4, 5 - radius valus and type
            if (masterLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPoint)
            {
                double radius = (double)GetProperty("FindSimilarSitesRadiuses", resultProperties);
                parameters.Add(radius);

                int esriUnit = (int)GetProperty("FindSimilarUnits", resultProperties);
                string unitName = Utilities.GetMeasureUnitsName((esriUnits)esriUnit);

                parameters.Add(unitName);
            }
            else
            {
                parameters.Add("");
                parameters.Add("");
            }

            // 6 - BDS Table

            IFeatureLayer bdsLayer = GetProperty("FindSimilarBDSID", resultProperties) as IFeatureLayer;
            if (bdsLayer == null)
            {
                parameters.Add(string.Empty);
            }
            else
            {
                parameters.Add(DBUtilities.GetLayerOrFeatureClassPath(bdsLayer));
            }
            bool useOrd = (FindSimilarWay) GetProperty("FindSimilarUsingPCAOrOrdinaryWay", resultProperties) == Common.FindSimilarWay.FSWOrdinary;

            // Propagate to GP
            parameters.Add(useOrd.ToString());

            // Create strings for selected fields
            bool useOnlineData = Common.AGOUtilities.SignedInWithOrganizationalAccount && Common.GlobalProperties.PreferOnlineData;
            ArrayList selectedListCache = GetSelectedFields(resultProperties, masterLayer, bdsLayer, useOnlineData);
            
            Func<IFeatureLayer, FSFields, IEnumerable<string>> createRowFunction = GetCreateRowFunction(useOrd);

            //formatted selected fields
            string fieldParam = CreateStringTable(masterLayer, selectedListCache, createRowFunction);

            // 7 - Non-PCA Input Fields Table
            // 10 - PCA input fields table
            if (useOrd)
            {
                parameters.Add(fieldParam);
                // BDS input fields
                parameters.Add("");
            }
            else
            {
                parameters.Add("");
                // BDS input fields
                parameters.Add(fieldParam);
            }

            // 8 - Maximum Number of BDS Values
            double maxBdsValue = (double)GetProperty("FindSimilarUserDefBoundsValue", resultProperties);
            parameters.Add(maxBdsValue);

            // 9 - Number of Output Features
            int numberOfFeatures = (int)GetProperty("FindSimilarOutputFeaturesNum", resultProperties);
            parameters.Add(numberOfFeatures);

            // 11 - Different Master Site Identification
            // 12 - Alternate Master Sites (can be null)

            bool differentMasterSites = false;
            IFeatureLayer masterSitesLayer = GetProperty("FindSimilarMSLayer", resultProperties) as IFeatureLayer;

            if (masterSitesLayer != masterLayer) // every other check is less robust
            {
                //differentMasterSites
                differentMasterSites = true;
                parameters.Add(differentMasterSites.ToString());

                //master sites
                parameters.Add(DBUtilities.GetLayerOrFeatureClassPath(masterSitesLayer));
                
                // 13 - Mapping for the master site fields asid to the client fields name
                FSFieldsMap fieldsMap = new FSFieldsMap();
                string property = string.Empty;
                if (TryGetProperty("FindSimilarFieldsMap", ref property))
                {
                    fieldsMap.SetAsText(property);

                    //Write text result to the result location
                    string itemMainLayerPath = ((IBAMultiLayerItem)folderItem).MainLayerPath;
                    string itemDirPath = Path.GetDirectoryName(itemMainLayerPath);

                    string fieldsMapFilePath = Path.Combine(itemDirPath, "fieldMap.fmp");

                    string text = fieldsMap.GetAsText();
                    File.WriteAllLines(fieldsMapFilePath, new string[] { text });

                    parameters.Add(fieldsMapFilePath);
                }
                else
                {
                    // 13
                    parameters.Add("");
                }
            }
            else
            {
                // every one of them must have a value

                // 11 - Different Master Site
                parameters.Add("");

                // 12 - Alternate Master Sites
                parameters.Add("");

                // 13 - Mapping for the master site fields asid to the client fields name
                parameters.Add("");
            }

            // 14 - Compute Extent Layer, id should same as the analyis id
            IFeatureClass fc = BaseComponent.CreateAnalysisExtentFeatureClass(folderItem as IBAMultiLayerItem);

            parameters.Add(DBUtilities.GetDatasetFilePath(fc as IDataset));

            return parameters;
        }

        private Func<IFeatureLayer, FSFields, IEnumerable<string>> GetCreateRowFunction(bool useOrd)
        {
            return useOrd ? new Func<IFeatureLayer, FSFields, IEnumerable<string>>(CreateRowOrd) :
                            new Func<IFeatureLayer, FSFields, IEnumerable<string>>(CreateRowNotOrd);
        }

        private static string CreateStringTable(IFeatureLayer fieldsLayer, ArrayList selectedFields, Func<IFeatureLayer, FSFields, IEnumerable<string>> createRowFunc)
        {   
            var list = new List<string>();
            IEnumerable<string> enumerator;
            foreach (FSFields fields in selectedFields)
            {
                enumerator = createRowFunc(fieldsLayer, fields);

                // Add all members of selectedlist into tokenizes list
                list.Add(string.Join("|", enumerator)); 
            }

            //Join all members of toknizzed list with a token
            return string.Join(";", list);
        }
        
        private static IEnumerable<string> CreateRowNotOrd(IFeatureLayer fieldsLayer, FSFields fsField)
        {
            string layer, field, layerType;
            GetLayerNameAndType(fieldsLayer, fsField, out layer, out field, out layerType);
            return new string[] { layer, field, layerType };
        }

        private static IEnumerable<string> CreateRowOrd(IFeatureLayer fieldsLayer, FSFields fsField)
        {
            string layer, field, layerType;
            GetLayerNameAndType(fieldsLayer, fsField, out layer, out field, out layerType);
            return new string[] { layer, field, fsField.Prc.ToString(), layerType };
        }

        private static void GetLayerNameAndType(IFeatureLayer fieldsLayer, FSFields fsField, out string layer, out string fieldName, out string layerType)
        {
            if (fsField.LayerType == enumLayerType.Foreground)
            {
                layer = DBUtilities.GetLayerOrFeatureClassPath(fieldsLayer);
            }
            else
            {
                layer = "*";
            }
            fieldName = fsField.Name;
            layerType = fsField.LayerTypeToString();
        }

        public override int Init(object Application, IPropertySet propertySet)
        {
            base.Init(Application, propertySet);

            string wizardText = CAPTION;
            if (m_fromWizard)
            {
                wizardText = RMW.GetStr("IDS_ANALYSISWIZARD", this);
            }

            IBA9WizardPage masterPage = AddPage(new FindSimilarMasterPage(), null, wizardText);
            IBA9WizardPage ways = AddPage(new FindSimilarWayPage(), masterPage, wizardText);

            // Find Similar PCA path
            IBA9WizardPage choosePage = AddPage(new SelectSummarizationsPage(), ways, wizardText, ways.PageName + ".FindSimilarWay", FindSimilarWay.FSWPrincipalComponent);
            IBA9WizardPage matchPage = AddPage(new MatchFieldsPage(), choosePage, wizardText, choosePage.PageName + ".HaveUnmatchedFields", true);
            AddNamePage(choosePage, false, false, wizardText);
            AddNamePage(matchPage, false, false, wizardText);

            IBA9WizardPage orbinaryPage = AddPage(new FindSimilarOrdinaryPage(), ways, wizardText, ways.PageName + ".FindSimilarWay", FindSimilarWay.FSWOrdinary);
            IBA9WizardPage matchOrdinaryPage = AddPage(new MatchFieldsPage(), orbinaryPage, wizardText, orbinaryPage.PageName + ".HaveUnmatchedFields", true);
            AddNamePage(orbinaryPage, false, false, wizardText);
            AddNamePage(matchOrdinaryPage, false, false, wizardText);
            return 0;
        }
        
        private ArrayList GetSelectedFields(IPropertySet resultProperties, IFeatureLayer fieldsLayer, IFeatureLayer bdsLayer, bool useOnlineData)
        {
            string fieldsProp = (string)GetProperty("FindSimilarFields", resultProperties);

            var selectedListCache = new ArrayList();
            if (useOnlineData)
            {
                GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(fieldsProp, ref selectedListCache);
            }
            else
            {
                var listCache = new ArrayList();
                GPFindSimilarFieldsOrdinaryCtrl.FillAvailableFiedsList(fieldsLayer, bdsLayer, ref listCache);
                GPFindSimilarFieldsOrdinaryCtrl.RestoreSelectedFiedsList(fieldsProp, listCache, ref selectedListCache);
            }

            return selectedListCache;
        }

        #endregion
    }
}
