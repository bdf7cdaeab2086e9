// Stand-in for the product's own .NET framework (dalraRa.AssignCS): the component that gives each customer its
// store, into the field the wizard named (made when asked) — by the closest store, or by the trade area the
// customer lies in.
using System;
using System.Collections.Generic;
using System.Linq;
using dalraRa.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace dalraRa.AssignCS
{
    public class AssignCSComponent : BaseComponent
    {
        public override string Name { get { return "AssignCS"; } }
        public override string Caption { get { return "Assign customers to stores"; } }

        public override void Execute(IPropertySet resultProperties, IPropertySet wizardParams)
        {
            AssignTypes way = (AssignTypes)GetProperty("AssignPageSelected", resultProperties);
            IFeatureLayer customers = (IFeatureLayer)GetProperty("CustomersLayer", resultProperties);
            FieldNameWithCreationFlagParameter assign = (FieldNameWithCreationFlagParameter)XMLUtilities.DeserializeFromXml(
                (string)GetProperty("AssignField", resultProperties), typeof(FieldNameWithCreationFlagParameter));

            IFeatureClass fc = customers.FeatureClass;
            int target = fc.FindField(assign.FieldName);
            if (target < 0)
            {
                if (!assign.CreateField)
                    throw new BAException("The customer layer has no field " + assign.FieldName);
                fc.AddField(new FieldClass { Name = assign.FieldName, Type = esriFieldType.esriFieldTypeString, Length = 50 });
                target = fc.FindField(assign.FieldName);
            }

            Func<IFeature, object> storeOf;
            if (way == AssignTypes.UseTradeAreas)
            {
                IFeatureLayer areas = (IFeatureLayer)GetProperty("TradeAreaLayer", resultProperties);
                int id = areas.FeatureClass.FindField((string)GetProperty("TradeAreaLayerIDField", resultProperties));
                List<IFeature> polygons = areas.FeatureClass.Features.ToList();
                storeOf = c =>
                {
                    IFeature area = polygons.FirstOrDefault(a => a.Shape is IPolygon && ((IPolygon)a.Shape).Contains((IPoint)c.Shape));
                    return area == null ? DBNull.Value : area.get_Value(id);
                };
            }
            else
            {
                IFeatureLayer stores = (IFeatureLayer)GetProperty("StoresLayer", resultProperties);
                int id = stores.FeatureClass.FindField((string)GetProperty("StoresIDField", resultProperties));
                List<IFeature> points = stores.FeatureClass.Features.ToList();
                storeOf = c =>
                {
                    IPoint p = (IPoint)c.Shape;
                    IFeature nearest = points.OrderBy(s => Distance((IPoint)s.Shape, p)).FirstOrDefault();
                    return nearest == null ? DBNull.Value : nearest.get_Value(id);
                };
            }

            foreach (IFeature customer in Customers(customers, (bool)GetProperty("UseSelectedCustomers", resultProperties)))
            {
                object store = storeOf(customer);
                customer.set_Value(target, store is DBNull ? store : Convert.ToString(store, System.Globalization.CultureInfo.InvariantCulture));
                customer.Store();
            }
        }

        private static IEnumerable<IFeature> Customers(IFeatureLayer layer, bool selectedOnly)
        {
            ISelectionSet selection = selectedOnly ? ((IFeatureSelection)layer).SelectionSet : null;
            if (selection == null || selection.Count == 0)
                return layer.FeatureClass.Features;
            ICursor cursor;
            selection.Search(null, false, out cursor);
            List<IFeature> list = new List<IFeature>();
            for (IRow r = cursor.NextRow(); r != null; r = cursor.NextRow())
                list.Add((IFeature)r);
            return list;
        }

        private static double Distance(IPoint a, IPoint b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }
    }
}
