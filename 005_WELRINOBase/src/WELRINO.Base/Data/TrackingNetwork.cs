/*
 * Returns the DataTable from DataProvider.LoadConnectedTrackNetwrok unchanged, with no "None" row
 * added whatever Optional is.
 */
using Common;
using System.Data;

namespace WELRINO.Base.Data {
    public class TrackingNetwork : DataTableMarkupExtension {
        public override DataTable ProvideValue() {
            return DataProvider.LoadConnectedTrackNetwrok();
        }
    }
}
