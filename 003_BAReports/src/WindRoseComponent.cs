/*
 * Builds and runs the wind rose report as a wizard component. Init arranges the pages: a store and
 * customer layer page, then an assignment page, then either a trade-area page or a new-field page
 * depending on the chosen assignment type. Each path ends with the sector parameters page and a
 * name page. Execute reads the collected result properties into the geoprocessing function and
 * validates them. When customers must first be assigned by closest locations or trade areas, it
 * runs the assignment component. It then executes the function under a progressor and exports,
 * prints and opens the report as the action flags request. Failures other than Excel errors delete
 * the partial report before rethrowing.
 */
using dalraRa.AssignCS;
using dalraRa.Common;
using dalraRa.Controls.GPControls;
using dalraRa.CommonPages;
using dalraRa.Repository;
using dalraRa.ReportingRuntime;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Carto;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using dalraRa.GpFunctions;
using System.Globalization;
using BAInterfaces;

namespace dalraRa.Reports
{
	[ComVisible(true)]
	[Guid("4BDCC685-0692-41e8-BF52-2502C52A5E92")]
	public class WindRoseComponent : BaseReportsComponent
	{
		private uint index = 1030;
		private string caption = "Wind Rose report";
		private string hint = "";
		private const string category = "Reports";
        public const string ComponentName = "Wind Rose report";

		private const string subCategory = "";
		private const string parentGUID = "3FED43D0-F09C-4ad5-94F2-2411F660E7CE";

		public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
		{
			ITrackCancel cancelTracker = null;

			// The cursor uses shape 2 while the parameters are prepared, 0 while the function
			// runs, 2 again afterwards, and 0 in the finally block whatever the outcome.
			IMouseCursor m_mouseCursor = new MouseCursorClass();
			m_mouseCursor.SetCursor(2);

			try
			{
				// Create the geoprocessing function
				IGPFunction gpFunction = new GPWindRose() as IGPFunction;
				(gpFunction as GPWindRose).SkipValidateParam = true;
				// The base class fills the common parameters; the report-specific values are then
				// set by name through ParamsSupport.
				IArray parameters = FillCommonReportsParameters(resultProperties, gpFunction);  // returns unique table view name

				// Set function parameters and geoprocess
				BaseGPFunction.GPParametersSupport ps = ((BaseGPFunction)gpFunction).ParamsSupport;

				IFeatureLayer layer = (IFeatureLayer) GetProperty("StoresLayer", resultProperties);
				ps.SetFeatureLayer("InputFeatureLayer", layer);

				string storesIDField = (string) GetProperty("StoresIDField", resultProperties);
				ps.SetFieldValue("IDField", storesIDField);

				string storesWay = (string)GetProperty("StoresWay", resultProperties);
				string storesIDValue = (string)GetProperty("StoresIDValue", resultProperties);
                // The sites filter is built from the stores way and ID value chosen in the wizard.
                ps.SetSitesFilterValue(storesWay, storesIDValue);
				
                IFeatureLayer customerLayer = (IFeatureLayer) GetProperty("CustomersLayer", resultProperties);
				ps.SetFeatureLayer("CustomerLayer", customerLayer);

				string assignField = (string)GetProperty("AssignField", resultProperties);
				// The assignment field comes in as XML; only its field name is passed to the
				// function, here and again after any assignment run.
				var assignFieldData = XMLUtilities.DeserializeFromXml(assignField, typeof(FieldNameWithCreationFlagParameter)) as FieldNameWithCreationFlagParameter;
				ps.SetFieldValue("InCustomerStoreIDField", assignFieldData.FieldName);

				var customerWeightFieldString = (GPUseWeightFieldCtrl.WeightFieldDefinition) GetProperty("CustomerWeightField", resultProperties);
				// When no weight field is used, the shared lowercase none string is passed in
				// place of a field name.
				if (customerWeightFieldString.UseWeightField)
				{
					ps.SetFieldValue("CustomerWeightField", customerWeightFieldString.WeightField);
				}
				else
				{
					ps.SetFieldValue("CustomerWeightField", WizardUtilities.NoneStringLowercased);					
				}

				bool selectedFeatures = (bool) GetProperty("UseSelectedCustomers", resultProperties);
				ps.SetBoolValue("UseSelectedFeatures", selectedFeatures);

				var cutoff = GetProperty("CutoffDistance", resultProperties) as CutoffDistance;
				ps.SetBoolValue("ExcludeOutlyingCustomers", cutoff.Cutoff);
				// Distance and units are set only when outlying customers are excluded; otherwise
				// those parameters are left as they were.
				if (cutoff.Cutoff)
				{
					ps.SetDoubleValue("CutoffDistance", cutoff.Distance);
					ps.SetMeasureUnitValue("MeasureUnits", cutoff.MeasureUnit);
				}

				int sectorsNumber = (int) GetProperty("WindRoseSectorsNumber", resultProperties);
				ps.SetLongValue("NumberOfSectors", sectorsNumber);

				string reportName = (string) GetProperty("ItemName", resultProperties);
				ps.SetStringValue("ReportName", reportName);

				string reportTitle = (string) GetProperty("ItemComments", resultProperties);
				ps.SetStringValue("ReportTitle", reportTitle);

                IBARepository repository = BARepository.Default;
                // The report is written to the reports folder of the current project in the
                // default repository.
                IBAReportsFolder folder = repository.GetProject(Utilities.GetProjectProperty(m_application) as string).ReportsFolder;
                ps.SetDEFolderValue("OutputFolder", folder.Path);
		
				// Validation runs before the assignment component, so its messages reflect the
				// wizard values rather than anything the assignment changes.
				IGPMessages messages = gpFunction.Validate(parameters, false, null);
				GPFunctionUtilities.CheckMessages(messages);
				AssignTypes assignPageSelected = (AssignTypes) GetProperty("AssignPageSelected", resultProperties);
				// Only these two assignment types need customers assigned to stores first; with an
				// existing field, the customer layer is used as it is.
				if (assignPageSelected == AssignTypes.UseClosestLocations ||
					assignPageSelected == AssignTypes.UseTradeAreas)
				{
                    IBA9Component returnComponent = new AssignCSComponent();
					returnComponent.Init(m_application, wizardParams);
					// The assignment component gets the same result properties and wizard
					// parameters and is disposed straight after it runs.
					returnComponent.Execute(resultProperties, wizardParams);
					(returnComponent as IDisposable).Dispose();
					returnComponent = null;
					// run the GC - the cache of ProtectedFolders should be flushed
					// if not the AssignCS component will not be able to open the files
					// created by GPWindRosePreprocessing for some reason
					GC.Collect(); 
				}
				//Setting the fields again because of possible changes from the AssignCS component
				ps.SetFeatureLayer("CustomerLayer", customerLayer);
				ps.SetFieldValue("InCustomerStoreIDField", assignFieldData.FieldName);

				//Setup progressor
				cancelTracker = ProgressorUtilitiesDesktop.CreateStepProgressor(m_application, RMW.GetStr("IDS_REPORTS", this), 0, 1);

				// Execute the geoprocessing function
				m_mouseCursor.SetCursor( 0 );
                // Runs through the base class so progress and cancellation go through
                // cancelTracker.
                base.ExecuteGPFunction(cancelTracker, gpFunction, parameters);
				m_mouseCursor.SetCursor( 2 );

				// The output report name/path may have been changed by the schema match, 
				// so use the output value from the gp function instead of the resourceProperty
				var report = BAReportItem.Create(((GPWindRose)gpFunction).ReportFolder);
				var reportFileName = report.ReportFilename;

                // Do exporting, printing, opening in the right order
				int actions = (int) GetProperty("ReportCreationActions", resultProperties);

				// Each action is tested as its own bit, so a value of 7 exports, then prints, then
				// opens. User-info and macro-security errors from the export are shown to the user
				// and do not stop printing or opening.
				if((actions & (int)ReportCreationActions.Export) == (int)ReportCreationActions.Export)
				{
					ProgressorUtilities.SetMessage(cancelTracker, RMW.GetStr("IDS_EXPORTING", this));
					ProgressorUtilities.DoStep(cancelTracker);
					int format = (int) GetProperty("ReportExportFormat", resultProperties);
					string path = (string) GetProperty("ReportExportPath", resultProperties);
					try
					{
						ReportFrameworkUtilities.ExportReport(reportFileName, path, format, new IntPtr(m_application.hWnd), false);
					}
					catch(BAUserInfoException ex)
					{
						MsgUtilities.ShowMessage(m_application, ex.Message, 48);
					}
                    catch (MacrosSecurityException ex)
                    {
                        Utilities.ShowErrorMessage(ex.Message);
                    }
				}

				if((actions & (int)ReportCreationActions.Print) == (int)ReportCreationActions.Print)
				{
					ProgressorUtilities.SetMessage(cancelTracker, RMW.GetStr("IDS_PRINTING", this));
					ProgressorUtilities.DoStep(cancelTracker);

					string printerName = (string)GetProperty("PrinterName", resultProperties);
					// The copy count may arrive as any convertible type; Convert.ToInt16 turns it
					// into the short the print call needs and throws for values outside that
					// range, which then reaches the general catch.
					short printerCopyCount = Convert.ToInt16((object)GetProperty("NumberOfCopies", resultProperties),CultureInfo.InvariantCulture);
					bool collate = (bool)GetProperty("CollateCopies", resultProperties);

					ReportUtilities.PrintReport(reportFileName, printerName, printerCopyCount, collate);
				}
				if((actions & (int)ReportCreationActions.View) == (int)ReportCreationActions.View)
				{
					ProgressorUtilities.SetMessage(cancelTracker, RMW.GetStr("IDS_OPEN", this));
					ProgressorUtilities.DoStep(cancelTracker);
					ReportUtilities.OpenReportFile(reportFileName, m_application);
				}
			}
			catch (ExcelException) // special exception requiring special treatment is rethrown
			{
				// Excel errors are rethrown unchanged and, unlike the other failures, leave the
				// created report in place.
				throw;
			}
			catch(CancelException) // another special exception     
			{
				// A cancelled run deletes the report named by ItemName and rethrows the same
				// exception.
				DeleteOutput(resultProperties);
				throw;
			}
			catch(Exception exc)
			{
				DeleteOutput(resultProperties);
				// Any other failure removes the output, then wraps the error with the component
				// name.
				throw new BAException("Failed to execute " + Name + " component.", exc);
			}
			finally
			{
				// Restores the cursor and hides the progressor on every exit path, including the
				// rethrows.
				m_mouseCursor.SetCursor(0);
				if (cancelTracker != null)
				{
					ProgressorUtilities.HideProgressor(cancelTracker);
				}
			}
		}

		public override int Init(object Application, IPropertySet propertySet)
		{
			base.Init(Application, propertySet);

			// main page with store and customer layers dropdowns
			var page = new StoreLayerPage();
			// The layer page is the root; every later page is chained after it.
			AddPage(page, null, RMW.GetStr("IDS_REPORT", this));

			// Wind rose can take as customers two different fields ( or none)
			var WRassignPage = new CLAssignFieldPage();
			AddPage(WRassignPage, page, RMW.GetStr("IDS_REPORT", this));
			// Hints are keyed by assignment type and shown on the assignment page for the matching
			// choice.
			WRassignPage.Hints[AssignTypes.UseExistingField] = RMW.GetStr("IDS_WIND_ROSE_USE_EXISTING_FLD_HINT", this);
			WRassignPage.Hints[AssignTypes.UseClosestLocations] = RMW.GetStr("IDS_WIND_ROSE_CLOSEST_LOCATION_HINT", this);
			WRassignPage.Hints[AssignTypes.UseTradeAreas] = RMW.GetStr("IDS_WIND_ROSE_USE_TA_HINT", this);

			// must use trade area
			var assignTradeAreasPage = new TradeAreaAssignPage();
			// Shown only when the assignment page's AssignType parameter equals UseTradeAreas; the
			// closest-locations page below uses the same kind of condition with its own value.
			AddPage(assignTradeAreasPage, WRassignPage, RMW.GetStr("IDS_REPORT", this), WRassignPage.PageName + ".AssignType", (int)AssignTypes.UseTradeAreas);
			// Each branch gets its own parameters and name pages, so every path through the wizard
			// ends with them.
			CreatePages(assignTradeAreasPage, "", "");

			// for closest locations a new field is needed
			var newFieldPage = new NewFieldPage();
			AddPage(newFieldPage, WRassignPage, RMW.GetStr("IDS_REPORT", this), WRassignPage.PageName + ".AssignType", (int)AssignTypes.UseClosestLocations);
			CreatePages(newFieldPage, "", "");

			// for the remaining case with unchanged page parameters
			CreatePages(WRassignPage, "", "");

			return 0;
		}


		/// <summary>
		/// Adds a sector parameters page under the given page, conditional on parameterName having
		/// parameterValue (empty strings in every call here), and chains a name page after it.
		/// </summary>
		private void CreatePages(IBA9WizardPage page, string parameterName, string parameterValue)
		{
			// page with sector number; name is the same as in previous versions to preserve old settings in messages 
			// ( it has no other functional meaning)
			var p2 = new WindRoseParametersPage();
			p2.Caption = RMW.GetStr("IDS_REPORT", this);
			p2.PageName = "WindRoseComponent.WindRoseParametersPage";
			p2.Owner = this;
			// The parameters page is attached through the given page together with the condition,
			// while the name page is added through the component after it.
			page.AddPage(p2, parameterName, parameterValue);

			// name and comments
			var p3 = new AdvancedReportNamePage();
			AddPage(p3, p2, RMW.GetStr("IDS_REPORT", this));
		}

		/// <summary>
		/// Removes the report named by ItemName; any error is only traced, so the cleanup cannot
		/// replace the exception that triggered it.
		/// </summary>
		protected void DeleteOutput(IPropertySet resultProperties)
		{
			try
			{
				string name = (string) GetProperty("ItemName", resultProperties);
				ReportFrameworkUtilities.DeleteReport(name, m_application);
			}
			catch (Exception exc)
			{
				Logger.Trace(exc.ToString());
			}
		}

		public override int LoadBitmap
		{
			get
			{
				// Loads the bitmap from a resource embedded under this type's namespace and
				// returns its GDI handle cut down to 32 bits.
				string resourceName = this.GetType().Namespace + ".res.Reports_Wind_Rose_Report.bmp";
				Bitmap bmp = new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream(resourceName));
				return bmp.GetHbitmap().ToInt32(); 
			}	
		}

		public override uint Index { get { return index; } }

		public override string Subcategory { get { return subCategory; }	}			

		public override string Name { get { return ComponentName; }	}			

		public override string Category { get { return category; }	}	

		public override string ParentGUID { get { return parentGUID; } }

		public override string Caption { get { return caption; } }
		
		public override string Hint { get { return hint;	} }
		
		public override int Bitmap { get { return 0; }	}

		public override string DefaultItemName
		{
			get
			{
				return null;
			}
		}

        public override bool Enabled
        {
            get
            {
                return true;
            }
        }
	}


	/// <summary>
	/// Wizard page that collects the number of wind rose sectors and the optional customer weight
	/// field; Execute reads them back as WindRoseSectorsNumber and CustomerWeightField.
	/// </summary>
	[ComVisible(false)]
	public class WindRoseParametersPage : BaseStaticTextImagePage
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private GPUseWeightFieldCtrl weightFieldCtrl;
		private System.Windows.Forms.TextBox tbSectorsNumber;

		/// <summary>
		/// Loaded once in the constructor, after the UI culture has been set up.
		/// </summary>
		private readonly string wrongSectorsNumberErrorString;
		private readonly string errorMessageBoxCaption;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public WindRoseParametersPage()
		{
			// Called before InitializeComponent, so the designer resources are applied after it.
			Utilities.InitUICulture();
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			wrongSectorsNumberErrorString = RMW.GetStr("IDS_WRONG_SECTORS_NUMBER", this);
			errorMessageBoxCaption = RMW.GetStr("IDS_ERROR_MESSAGEBOX_CAPTION", this);
		}

		[WizardParamProperty]
		public string SerializedWeightFieldDefinition
		{
			// The wizard stores the weight choice as the XML of the control's definition.
			get { return Utilities.SerializeToXml(weightFieldCtrl.WeightDefinition); }
			set
			{
				string weightFieldWizardParameter = value;
				var weightField = Utilities.DeserializeFromXml<GPUseWeightFieldCtrl.WeightFieldDefinition>(weightFieldWizardParameter);

				// The customer layer is taken from the CustomersLayer result only when the control
				// does not have one yet.
				if (weightFieldCtrl.FeatureLayer == null)
				{
					weightFieldCtrl.FeatureLayer = GetResultProperty("CustomersLayer") as IFeatureLayer;
				}

				// If the stored text deserializes to null, an empty definition is used instead.
				if (weightField != null)
				{
					weightFieldCtrl.WeightDefinition = weightField;
				}
				else
				{
					weightFieldCtrl.WeightDefinition = new GPUseWeightFieldCtrl.WeightFieldDefinition();
				}
			}
		}

		[ResultProperty(LinkedTo = "CustomerWeightField")]
		public GPUseWeightFieldCtrl.WeightFieldDefinition WeightField
		{
			get { return weightFieldCtrl.WeightDefinition; }
		}


		[ResultProperty(LinkedTo = "WindRoseSectorsNumber")]
		[WizardParamProperty(DefaultValue = 16)]
		public int SectorsNumber
		{
			get
			{
				// Text that cannot be parsed or is out of range gives 0 instead of throwing; for
				// example "abc" or "99999999999" both return 0.
				int result = 0;
				try
				{
					result = Int32.Parse(tbSectorsNumber.Text, CultureInfo.InvariantCulture);
				}
				catch (FormatException)
				{
				}
				catch (OverflowException)
				{
				}
				return result;
			}
			set
			{
				// Zero and negative values clear the box, so a stored 0 appears empty; the wizard
				// default is 16.
				if (value>0)
				{
					tbSectorsNumber.Text = value.ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					tbSectorsNumber.Text = String.Empty;
				}
			}
		}

		public override bool OnNext()
		{
			// The base check runs first; the sector text is then parsed again, and a parse failure
			// shows the message and blocks navigation even if the base allowed it.
			bool result = base.OnNext();

			bool ok = true;
			try
			{
				Int32.Parse(tbSectorsNumber.Text, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				ok = false;
			}
			catch (OverflowException)
			{
				ok = false;
			}
			if (!ok)
			{
				MessageBox.Show(wrongSectorsNumberErrorString, errorMessageBoxCaption,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				result = false;
			}

			return result;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on explicit disposal; the base class handles
			// the rest.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindRoseParametersPage));
            dalraRa.Controls.GPControls.GPUseWeightFieldCtrl.WeightFieldDefinition weightFieldDefinition1 = new dalraRa.Controls.GPControls.GPUseWeightFieldCtrl.WeightFieldDefinition();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbSectorsNumber = new System.Windows.Forms.TextBox();
            this.weightFieldCtrl = new dalraRa.Controls.GPControls.GPUseWeightFieldCtrl();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).BeginInit();
            this.SuspendLayout();
            // 
            // hintLabel
            // 
            resources.ApplyResources(this.hintLabel, "hintLabel");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbSectorsNumber
            // 
            resources.ApplyResources(this.tbSectorsNumber, "tbSectorsNumber");
            this.tbSectorsNumber.Name = "tbSectorsNumber";
            // 
            // weightFieldCtrl
            // 
            this.weightFieldCtrl.FeatureLayer = null;
            resources.ApplyResources(this.weightFieldCtrl, "weightFieldCtrl");
            this.weightFieldCtrl.Name = "weightFieldCtrl";
            weightFieldDefinition1.UseWeightField = false;
            weightFieldDefinition1.WeightField = "";
            this.weightFieldCtrl.WeightDefinition = weightFieldDefinition1;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbSectorsNumber);
            this.Controls.Add(this.weightFieldCtrl);
            this.Name = "WindRoseParametersPage";
            this.Controls.SetChildIndex(this.weightFieldCtrl, 0);
            this.Controls.SetChildIndex(this.tbSectorsNumber, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            ((System.ComponentModel.ISupportInitialize)(this.bitmapPicBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion		
	}
}
