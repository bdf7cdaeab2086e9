using System.Windows.Forms;
using BAInterfaces;
using dalraRa.Common;
using dalraRa.CommonPages;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace BATests
{
    public class StoreLayerPageTests
    {
        [Fact]
        public void ExposesTheStoreLayerItsIdAndNameFieldsAndTheWayChosen()
        {
            MapFixture map = new MapFixture();
            PropertySetClass results = new PropertySetClass();
            StoreLayerPage page = map.Show(new StoreLayerPage(), results: results);

            Assert.True(map.NextEnabled);
            Assert.True(map.Next(page));
            Assert.Same(map.Layer("stores"), results.GetProperty("StoresLayer"));
            Assert.Equal("STORE_ID", results.GetProperty("StoresIDField"));
            Assert.Equal("NAME", results.GetProperty("StoresNameField"));
            Assert.Equal("All_Sites", results.GetProperty("StoresWay"));
        }
    }
}
