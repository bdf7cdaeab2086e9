/*
 * Runs a wizard page where the user picks which trade area fields to add to a benchmark. OnLoad
 * gathers the unique field names from the trade area data held in the wizard's result properties.
 * ReadFromPropertySet or a field list chosen in fieldsListsControl1 decides which fields start out
 * selected. Buttons, double-clicks and the filter all edit m_selectedFields, and every change ends
 * in FillLB, which rebuilds both list boxes, m_availItems and m_selItems from m_allFields. The
 * fields left in m_selItems are what WriteToPropertySet saves and WriteResults passes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Controls;
using dalraRa.Controls.Controls;

namespace dalraRa.Reports
{
    [Guid("8D021DE9-F61C-4eb1-A24C-EAF0E96C0A7D")]
    [ComVisible(true)]
    public partial class BenchmarkAddTAFieldsPage : BaseWizardPage
    {
        /// <summary>
        /// Unique field names from the trade area data. FillLB walks this list, so its order sets
        /// the order of the available box.
        /// </summary>
        List<string> m_allFields = null;
        #region Private Variables
        /// <summary>
        /// Fields the user has chosen, in the order they were chosen. Moved fields are appended, so
        /// they appear at the bottom of the selected box.
        /// </summary>
        ArrayList  m_selectedFields = new ArrayList();
        ArrayList m_availableFields = new ArrayList();
        /// <summary>
        /// What FillLB last put in the list boxes. m_selItems is the list that gets saved and
        /// written as results.
        /// </summary>
        ArrayList    m_availItems = new ArrayList();
        ArrayList     m_selItems = new ArrayList();
        string m_selectedPrev = string.Empty;
        BenchmarkSelectTAImproved.TradeAreaData[] m_data = null;
        #endregion Private Variables

        #region Constructor/Destructor
        public BenchmarkAddTAFieldsPage()
        {
            InitializeComponent();
        }
        #endregion Constructor/Destructor

        public override bool OnLoad()
        {
            try
            {
                // If the property is null or not an array, the cast or Length throws, and the
                // catch leaves m_data null.
                Array benchmarkTACollections = (Array)base.GetResultProperty("BenchmarkTACollections");
                m_data = new BenchmarkSelectTAImproved.TradeAreaData[benchmarkTACollections.Length];
                benchmarkTACollections.CopyTo(m_data, 0);  
            }
            catch
            {
                m_data = null;
            }
            

            this.lbSelected.Items.Clear();
            this.lbAvailable.Items.Clear();
            m_allFields = BenchmarkSelectTAImproved.GetUniqueFields(m_data);
            
            // Fields not already chosen become available. FillLB then builds both boxes from
            // m_allFields and m_selectedFields.
            foreach(string field in m_allFields) 
            {
                if(!m_selectedFields.Contains(field))
                {
                    m_availableFields.Add(field);
                }
            }
            FillLB();

            // Next is enabled without any check, so the user may go on with no fields selected.
            this.Wizard.EnableNext(true);

            return base.OnLoad();
        }

        protected override void ReadFromPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            IMouseCursor moCursor = new MouseCursorClass();
            moCursor.SetCursor(2);
            m_selectedFields.Clear();
            m_availableFields.Clear();
            string[] strList = null;
            try
            {
                // The saved value is one string joined with ';'. If reading or splitting it
                // throws, strList stays null and nothing is preselected.
                string str = propertySet.GetProperty("SELECTED_TA_FIELDS_STR") as string;
                strList = dalraRa.Common.Utilities.StringToArray(str, ';');
            }
            catch
            {
            }
            if (strList != null)
            {
                foreach (string item in strList)
                {
                    // Saved names missing from the current data are dropped. For example, saved
                    // "A;X" with fields [A,B] selects only A.
                    if (m_allFields.Contains(item))
                    {
                        m_selectedFields.Add(item);
                    }
                }

            }
            // Fill in the list boxes
            foreach (string field in m_allFields)
            {
                if (!m_selectedFields.Contains(field))
                {
                    m_availableFields.Add(field);
                }
            }
            FillLB();
            moCursor.SetCursor(0);
            return;
        }

        protected override void WriteToPropertySet(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            // m_selItems holds what the selected box shows, in its order, so that order is what
            // gets saved.
            string[] strArr = (string[])m_selItems.ToArray(typeof(string));
            propertySet.SetProperty("SELECTED_TA_FIELDS_STR", dalraRa.Common.Utilities.ArrayToString(strArr));
        }

        protected override void WriteResults(ESRI.ArcGIS.esriSystem.IPropertySet propertySet)
        {
            base.WriteResults(propertySet);
            //store the selected fields property set
            propertySet.SetProperty("BenchmarkTAFields", m_selItems);

            return;
        }

        #region Other Functions
        public override void Init(object application, ESRI.ArcGIS.esriSystem.IPropertySet wizardParams, ESRI.ArcGIS.esriSystem.IPropertySet resultProperties)
        {
            base.Init(application, wizardParams, resultProperties);
            // Each call to Init adds another handler to these events.
            this.fieldsListsControl1.onChangeIndex += new FieldsListsControl.MyHandler(fieldsListsControl1_onChangeIndex);
            this.fieldsListsControl1.onSaveUserList += new FieldsListsControl.MyHandler(fieldsListsControl1_onSaveUserList);
        }


        private void FillLB()
        {
            this.lbSelected.BeginUpdate();
            this.lbAvailable.BeginUpdate();
            try
            {
                m_availItems.Clear();
                m_selItems.Clear();
                ArrayList tempSelList = new ArrayList();
                // First pass, in m_allFields order: selected fields go to tempSelList, and the
                // rest go to m_availItems if the filter accepts them.
                for(int ja=0; ja<m_allFields.Count;ja++)
                {
                    string strField = m_allFields[ja].ToString();
                    bool       found = false;
                    for (int ia = 0; ia < m_selectedFields.Count; ia++)
                    {
                       string strSelected = m_selectedFields[ia].ToString();
                     
                        if (strSelected == strField)
                        {
                            found = true;
                            tempSelList.Add(strField);
                            break;
                        }
                    }
                    if (!found)
                    {
                        // The filter narrows only the available side. Selected fields always show.
                        if (fieldsFilterCtrl1.CheckString(strField)) // see if filter has been set...
                        { 
                              m_availItems.Add(strField);
                        }
                    }
                }
                // Second pass reorders the selected fields into the order of m_selectedFields. For
                // example, with all fields [A,B,C,D], selected [C,A] and a filter that keeps only
                // B, tempSelList is [A,C], m_availItems is [B] and m_selItems is [C,A].
                for (int i = 0; i < m_selectedFields.Count; i++)
                {
                    for (int selectedFieldIdx = 0; selectedFieldIdx < tempSelList.Count; selectedFieldIdx++)
                    {
                        if(tempSelList[selectedFieldIdx].ToString() == m_selectedFields[i].ToString())
                        {
                            m_selItems.Add(tempSelList[selectedFieldIdx].ToString());
                            break;
                        }
                    }
                }
                SwapDataLB(m_selItems, this.lbSelected);
                SwapDataLB(m_availItems, this.lbAvailable);
            }
            catch
            {
                // Any exception is swallowed here. The finally block still ends both BeginUpdate
                // calls so the boxes repaint.
                ;
            }
            finally
            {
                this.lbSelected.EndUpdate();
                this.lbAvailable.EndUpdate();
            }
        }

        private void SwapDataLB(ArrayList list, ListBox lb)
        {
            // The items are copied out and added in one AddRange, which replaces the box contents
            // in a single step.
            object[] items = new object[list.Count];
            list.CopyTo(items);
            lb.BeginUpdate();
            lb.Items.Clear();
            lb.Items.AddRange(items);
            lb.EndUpdate();
            
            return;
        }

        private void fieldsFilterCtrl1_FilterChanged(object sender, EventArgs e)
        {
            FillLB();
        }

        #endregion Other Functions

        #region Button OnClick Event Handlers
        private void rightBtn_Click(object sender, EventArgs e)
        {
            // Only the backing lists change inside the loop. The list box is rebuilt afterwards by
            // FillLB, so SelectedItems does not shift while it is being read.
            for (int ja = 0; ja < lbAvailable.SelectedItems.Count; ja++)
            {               
                string field = lbAvailable.SelectedItems[ja].ToString();
                m_selectedFields.Add(field);
                m_availableFields.Remove(field);
            }
            FillLB();
            return;
        }

        private void leftBtn_Click(object sender, EventArgs e)
        {
                 for (int ia= 0; ia < lbSelected.SelectedItems.Count; ia++)
                 {
                string field = lbSelected.SelectedItems[ia].ToString();
                m_availableFields.Add(field);
                m_selectedFields.Remove(field);
            }
            FillLB();
            return;
        }

        private void rightAllBtn_Click(object sender, EventArgs e)
        {
                 // Only the items now shown in the box, which are those passing the filter, are
                 // moved. Hidden fields stay available.
                 for (int ib = 0; ib < lbAvailable.Items.Count; ib++)
            {
                string field = lbAvailable.Items[ib].ToString();
                m_selectedFields.Add(field);
                m_availableFields.Remove(field);
            }
            FillLB();
            return;
        }

        private void leftAllBtn_Click(object sender, EventArgs e)
        {
                // Every selected field goes back. The filter then decides which of them the
                // available box shows.
                for (int ic = 0; ic < lbSelected.Items.Count; ic++)
            {
                string field = lbSelected.Items[ic].ToString();
                m_availableFields.Add(field);
                m_selectedFields.Remove(field);
            }
            FillLB();
            return;
        }

        #endregion Button OnClick Event Handlers


        //save user lists
        private void fieldsListsControl1_onSaveUserList()
        {
            // The selected box contents are collected in display order so the list control can
            // store them as a user list.
            IArray list = new ArrayClass();
                 for (int i = 0; i < lbSelected.Items.Count; i++)
            {
                 string item = lbSelected.Items[i].ToString();
                    list.Add(item);
            }
                fieldsListsControl1.SetListSelectedFields = list;
        }

        //change index
        private void fieldsListsControl1_onChangeIndex()
        {
            IFieldList currentList = this.fieldsListsControl1.CurrentFieldList;
            if (currentList == null)
            {
                return;
            }

            IMouseCursor moCursor = new MouseCursorClass();
            moCursor.SetCursor(2);

            // found counts the list's visible fields that exist in this data, and it is compared
            // with the list size below.
            int found = 0;
            m_selectedFields.Clear();
            m_availableFields.Clear();
            IArray vfields=   currentList.ListVisibleFields;
            for (int i = 0; i < vfields.Count; i++)
            {
                 string item = vfields.get_Element(i).ToString();

                // Names from the list that are not in this data are skipped. Kept names are
                // selected in the list's own order.
                if (m_allFields.Contains(item))
                {
                    found++;
                    m_selectedFields.Add(item);
                }
            }
            foreach (string field in m_allFields)
            {
                if (!m_selectedFields.Contains(field))
                {
                    m_availableFields.Add(field);
                }
            }
            FillLB();
            // A shortfall means the list holds fields this data lacks. For example, a list of 5
            // fields where 3 exist selects those 3 and shows the message.
            if (vfields.Count != found)
            {
                ResxReader resxReader = new ResxReader();
                resxReader.ShowMessage(resxReader.GetResourceTxt("IDS_LIST_FOR_ANOTHER"), resxReader.GetResourceTxt("IDS_BA"), MessageBoxIcon.Information);
            }
            moCursor.SetCursor(0);

            return;
        }
        
    }     
}
