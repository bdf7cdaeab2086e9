using System;
using System.Drawing;
using System.Windows.Forms;

using dalraRa.Common;
using dalraRa.Controls.Controls;
using ESRI.ArcGIS.Carto;

namespace dalraRa.Reports
{
    /// <summary>
    /// Picks a trade area layer of the map that is not a project item, for the benchmark's trade areas
    /// (the "add another layer" button of BenchmarkSelectTAImproved).
    /// </summary>
    public class BenchmarkAddTALayerDlg : Form
    {
        private readonly LayersComboboxCtrl cmbLayer = new LayersComboboxCtrl { Name = "cmbLayer", Location = new Point(12, 30), Width = 300 };

        public BenchmarkAddTALayerDlg()
        {
            Text = "Add Trade Area Layer";
            ClientSize = new Size(324, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Button ok = new Button { Text = "OK", Location = new Point(156, 66) };
            Button cancel = new Button { Text = "Cancel", Location = new Point(237, 66), DialogResult = DialogResult.Cancel };
            // OK closes the dialog only when the combo holds a feature layer; otherwise the click
            // leaves the dialog open.
            ok.Click += (s, e) => { if (cmbLayer.SelectedDataset is IFeatureLayer) DialogResult = DialogResult.OK; };
            Controls.AddRange(new Control[] { new Label { Text = "Trade area layer:", Location = new Point(12, 10), AutoSize = true }, cmbLayer, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public ESRI.ArcGIS.Framework.IApplication BLApplication { get; set; }
        public LayersComboboxCtrl.FilterType BLFilter { get; set; }
        public DatasetTypes BLDatasetType { get; set; }

        /// <summary>
        /// The BL properties are applied here rather than in the constructor because callers set
        /// them after construction, before the form is shown.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            cmbLayer.DatasetType = BLDatasetType;
            cmbLayer.Filter = BLFilter;
            cmbLayer.Application = BLApplication;
            // The first layer is preselected when the list isn't empty.
            if (cmbLayer.ListCount > 0)
                cmbLayer.SelectedIndex = 0;
        }

        /// <summary>The trade area data of the layer chosen: the layer by its name in the map, and the fields its BA metadata names.</summary>
        public BenchmarkSelectTAImproved.TradeAreaData TradeAreaData1
        {
            get
            {
                // Returns null when no feature layer is chosen.
                IFeatureLayer layer = cmbLayer.SelectedDataset as IFeatureLayer;
                if (layer == null)
                    return null;
                // AreaID falls back to the OID field when the metadata ID field is not in the
                // feature class (FindField gives -1). The store name and description fields are
                // taken from the metadata unchecked.
                MetadataValues mv = new MetadataValues(layer);
                return new BenchmarkSelectTAImproved.TradeAreaData
                {
                    MapLayer = new LayerReference { Uri = layer.Name },
                    AreaID = layer.FeatureClass.FindField(mv.IDField) >= 0 ? mv.IDField : layer.FeatureClass.OIDFieldName,
                    StoreName = mv.NameField,
                    AreaDesc = mv.RingDescField
                };
            }
        }
    }
}
