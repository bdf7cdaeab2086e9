// Stand-in for the product's own .NET framework (dalraRa.Controls.Controls): the value picker, ring sizes and
// help link controls of the pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;

namespace dalraRa.Controls.Controls
{
    /// <summary>Lists the distinct values of a field over the features a filter (or a selection) gives.</summary>
    public class FilterValuesCombobox : UserControl
    {
        public delegate object CreateTagObject(IFeature feature, object param);
        public delegate void SelectedValueChanged(object sender, EventArgs e);
        public event CreateTagObject CreateTagObj;
        public event SelectedValueChanged OnSelectedValueChanged;

        private readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private List<object> m_values = new List<object>();

        public FilterValuesCombobox()
        {
            Height = 21;
            Controls.Add(m_combo);
            m_combo.SelectedIndexChanged += (s, e) => { if (OnSelectedValueChanged != null) OnSelectedValueChanged(this, EventArgs.Empty); };
        }

        public bool BreakIfNonUnique { get; set; }
        public bool CaseSensitiveFiltering { get; set; }
        public bool ShowProgress { get; set; }
        public IFeatureClass FeatureClass { get; set; }
        public object FeaturesEnum { get; set; }
        public string FieldName { get; set; }
        public IQueryFilter Filter { get; set; }
        public string FilterValue { get; set; }
        public ISelectionSet SelectionSet { get; set; }

        public IEnumerable<object> Values
        {
            get { return m_values; }
            set
            {
                m_values = value == null ? new List<object>() : value.ToList();
                m_combo.Items.Clear();
                m_combo.Items.AddRange(m_values.ToArray());
            }
        }

        public int SelectedIndex
        {
            get { return m_combo.SelectedIndex; }
            set { if (value < m_combo.Items.Count) m_combo.SelectedIndex = value; }
        }

        public object SelectedItem { get { return m_combo.SelectedItem; } }

        /// <summary>The chosen value as shown; setting one the list lacks clears the choice.</summary>
        public string SelectedValue
        {
            get { return m_combo.SelectedItem == null ? "" : m_combo.SelectedItem.ToString(); }
            set { m_combo.SelectedIndex = m_values.FindIndex(v => v.ToString() == value); }
        }

        public void Clear()
        {
            Values = null;
        }

        /// <summary>Reads the values: each feature that passes the filter (within the selection, if one is set)
        /// gives the caller's tag object, or the field's value; repeated values are listed once.</summary>
        public void LoadFeatures()
        {
            IEnumerable<IFeature> features;
            if (SelectionSet != null)
            {
                ICursor cursor;
                SelectionSet.Search(Filter, false, out cursor);
                List<IFeature> list = new List<IFeature>();
                for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow())
                    list.Add((IFeature)r);
                features = list;
            }
            else
            {
                IFeatureCursor cursor = FeatureClass.Search(Filter, false);
                List<IFeature> list = new List<IFeature>();
                for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                    list.Add(f);
                features = list;
            }
            int index = FeatureClass.Fields.FindField(FieldName);
            List<object> values = new List<object>();
            HashSet<string> seen = new HashSet<string>();
            foreach (IFeature f in features)
            {
                object v = CreateTagObj != null ? CreateTagObj(f, this) : Convert.ToString(f.get_Value(index), CultureInfo.InvariantCulture);
                if (seen.Add(v.ToString()))
                    values.Add(v);
            }
            Values = values;
        }
    }

    /// <summary>Up to three ring sizes, and how many of them are used.</summary>
    public class RingRadiusesCtrl : UserControl
    {
        public delegate void RadiusSetChanged(object sender, EventArgs e);
        public event RadiusSetChanged OnRadiusSetChanged;

        private readonly RadioButton[] m_counts = new RadioButton[3];
        private readonly TextBox[] m_boxes = new TextBox[3];
        private readonly PictureBox m_picture = new PictureBox { Size = new Size(120, 90), SizeMode = PictureBoxSizeMode.Zoom };
        private int m_indent;

        public RingRadiusesCtrl()
        {
            Size = new Size(260, 120);
            string[] captions = { "One ring", "Two rings", "Three rings" };
            for (int i = 0; i < 3; i++)
            {
                m_counts[i] = new RadioButton { Text = captions[i], Size = new Size(90, 22) };
                m_counts[i].CheckedChanged += (s, e) => { UpdateState(); Changed(); };
                m_boxes[i] = new TextBox { Size = new Size(50, 20) };
                m_boxes[i].TextChanged += (s, e) => Changed();
                Controls.Add(m_counts[i]);
                Controls.Add(m_boxes[i]);
            }
            Controls.Add(m_picture);
            RadioButtonsIndent = 0;
            RingsInputStyle = 3;
        }

        public int HelpID { get; set; }
        public bool UsePercentageUnits { get; set; }
        public Image OneRingImage { get; set; }
        public Image TwoRingsImage { get; set; }
        public Image ThreeRingsImage { get; set; }
        public string FirstDefValue { get { return m_boxes[0].Text; } set { m_boxes[0].Text = value; } }
        public string SecondDefValue { get { return m_boxes[1].Text; } set { m_boxes[1].Text = value; } }
        public string ThirdDefValue { get { return m_boxes[2].Text; } set { m_boxes[2].Text = value; } }

        public int RadioButtonsIndent
        {
            get { return m_indent; }
            set
            {
                m_indent = value;
                for (int i = 0; i < 3; i++)
                {
                    m_counts[i].Location = new Point(0, value + i * 26);
                    m_boxes[i].Location = new Point(95, value + i * 26);
                }
                m_picture.Location = new Point(150, value);
            }
        }

        /// <summary>How many rings are used (1 to 3).</summary>
        public int RingsInputStyle
        {
            get { return Array.FindIndex(m_counts, r => r.Checked) + 1; }
            set { m_counts[Math.Max(1, Math.Min(3, value)) - 1].Checked = true; }
        }

        /// <summary>The sizes of the rings used, as numbers; setting it fills the boxes.</summary>
        public ArrayList Radii
        {
            get
            {
                ArrayList radii = new ArrayList();
                for (int i = 0; i < RingsInputStyle; i++)
                {
                    double d;
                    if (double.TryParse(m_boxes[i].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        radii.Add(d);
                }
                return radii;
            }
            set
            {
                if (value == null)
                    return;
                for (int i = 0; i < 3 && i < value.Count; i++)
                    m_boxes[i].Text = Convert.ToString(value[i], CultureInfo.InvariantCulture);
                if (value.Count > 0)
                    RingsInputStyle = value.Count;
            }
        }

        /// <summary>Each ring used is a positive number (at most 100 in percent), each larger than the one before.</summary>
        public bool AreRadiusesValid()
        {
            double previous = 0;
            for (int i = 0; i < RingsInputStyle; i++)
            {
                double d;
                if (!double.TryParse(m_boxes[i].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                    || d <= previous || (UsePercentageUnits && d > 100))
                    return false;
                previous = d;
            }
            return true;
        }

        private void UpdateState()
        {
            int count = RingsInputStyle;
            for (int i = 0; i < 3; i++)
                m_boxes[i].Enabled = i < count;
            m_picture.Image = count == 1 ? OneRingImage : count == 2 ? TwoRingsImage : ThreeRingsImage;
        }

        private void Changed()
        {
            if (OnRadiusSetChanged != null)
                OnRadiusSetChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>A "learn more" link that shows the help of the option its owner points at.</summary>
    public class HelpLinkControl : UserControl
    {
        private readonly LinkLabel m_link = new LinkLabel { Text = "Learn more", Dock = DockStyle.Fill };
        private readonly List<Control> m_targets = new List<Control>();

        public HelpLinkControl()
        {
            Size = new Size(176, 18);
            Controls.Add(m_link);
        }

        public void AddHelpLink(Control control)
        {
            m_targets.Add(control);
        }

        public void Clear()
        {
            m_targets.Clear();
        }
    }
}

namespace dalraRa.Controls.Controls
{
    /// <summary>How distances are measured: in a straight line, or along streets by time or by distance.</summary>
    public class DistanceCalculateMethodCtrl : UserControl
    {
        public delegate void MethodChangeEventHandler(object sender, EventArgs e);
        public event MethodChangeEventHandler MethodChange;

        private readonly RadioButton[] m_options =
        {
            new RadioButton { Text = "Straight line", Name = "optStraightLine" },
            new RadioButton { Text = "Drive time", Name = "optDriveTime" },
            new RadioButton { Text = "Drive distance", Name = "optDriveDistance" }
        };

        public DistanceCalculateMethodCtrl()
        {
            Size = new Size(260, 72);
            for (int i = 0; i < m_options.Length; i++)
            {
                m_options[i].Location = new Point(0, i * 24);
                m_options[i].Width = 250;
                m_options[i].CheckedChanged += (s, e) => { if (((RadioButton)s).Checked && MethodChange != null) MethodChange(this, EventArgs.Empty); };
                Controls.Add(m_options[i]);
            }
            m_options[0].Checked = true;
        }

        public BACommonInterfacesLib.esriDistanceCalcType CalculateMethod
        {
            get { return (BACommonInterfacesLib.esriDistanceCalcType)Math.Max(0, Array.FindIndex(m_options, o => o.Checked)); }
            set { m_options[StraightLineOnly ? 0 : (int)value].Checked = true; }
        }

        /// <summary>Offers the straight line only (no street network).</summary>
        public bool StraightLineOnly
        {
            get { return !m_options[1].Enabled; }
            set
            {
                m_options[1].Enabled = m_options[2].Enabled = !value;
                if (value)
                    m_options[0].Checked = true;
            }
        }
    }
}

namespace dalraRa.Common
{
    /// <summary>A list view whose scroll position can be read and set.</summary>
    public class ListViewEx : System.Windows.Forms.ListView
    {
        public System.Drawing.Point ScrollPosXY
        {
            get { return TopItem == null ? System.Drawing.Point.Empty : new System.Drawing.Point(0, TopItem.Index); }
            set { if (value.Y >= 0 && value.Y < Items.Count) TopItem = Items[value.Y]; }
        }
    }
}

namespace dalraRa.Controls.Controls
{
    /// <summary>A multi-line box for an item's comments.</summary>
    public class BACommentsEdit : System.Windows.Forms.TextBox
    {
        public BACommentsEdit()
        {
            Multiline = true;
            ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        }
    }
}
