using System.Collections.Generic;
using System.Linq;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.Controls.GPControls;
using dalraRa.ReportTemplates;

namespace dalraRa.Reports
{
    // The components whose wizards it joins, its names and its hand-over of a boundary to a Fusion template: the part
    // of RunReportsComponent that its other file calls and does not hold.
    public partial class RunReportsComponent
    {
        /// <summary>
        /// Lookups by Name take the first match, so the order components are added in decides which
        /// one runs when two share a name.
        /// </summary>
        private readonly List<IBA9Component> m_components = new List<IBA9Component>();

        public override string Name { get { return "Run Reports"; } }
        public override string Caption { get { return "Run Reports"; } }

        /// <summary>Points the template's area layer parameters (or its only layer parameter) at the boundary's layer.</summary>
        public static void SetFusionMetaParameters(GPBoundaryLayerCtrl.TradeAreaInfo boundary, FusionReportMeta meta)
        {
            LayerParameter[] layers = meta.Parameters.OfType<LayerParameter>().ToArray();
            // With exactly one layer parameter, it is set whatever its LayerType. With several,
            // only the area-layer ones get the boundary and the rest keep their values. With none,
            // nothing changes.
            foreach (LayerParameter p in layers.Where(p => p.LayerType == LayerType.AreaLayer || layers.Length == 1))
                p.Value = new LayerReference { FeatureLayer = boundary.Layer };
        }
    }
}
