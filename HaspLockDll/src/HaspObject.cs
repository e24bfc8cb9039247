/*
 * Logs in to one HASP feature on a given license manager address, product and feature. The
 * constructor only stores these values. Login builds the Hasp object and first tries a scoped
 * login that names them in an XML scope. If that fails, it retries with the vendor code alone and
 * returns the status as an integer. LogOut ends the session that Login opened.
 */
using System;
using System.Text;
using Aladdin.HASP;
using System.Windows.Forms;

namespace HaspLockDll
{
    public class HaspObject
    {
        protected Hasp hasp;

        public HaspObject(string ip, string productid, int featureid)
        {
            IP = ip;
            ProductID = productid;
            FeatureID = featureid;
        }

        public string IP { get; set; }

        public string ProductID { get; set; }

        public int FeatureID { get; set; }

        public string DefaultScope
        {
            get
            {
                // Example: IP "localhost", ProductID "7" and FeatureID 1 give a license_manager
                // element with ip "localhost" that contains product id "7" and feature id "1".
                StringBuilder sb = new StringBuilder();
                sb.Append(@"<?xml version=""1.0"" encoding=""UTF-8"" ?>");
                sb.Append("<haspscope>");
                sb.Append(@"<license_manager ip=""" + IP + @""">");
                sb.Append(@"<product id=""" + ProductID + @"""></product>");
                sb.Append(@"<feature id=""" + FeatureID.ToString() + @"""></feature>");
                sb.Append("</license_manager>");
                sb.Append("</haspscope>");
                return sb.ToString();
            }
        }

        private const string vendorCodeString = "YOUR_VENDOR_CODE";

        protected static string VendorCode 
        { 
            get
            {
                return vendorCodeString;
            }
          
        }

        public int Login()
        {
            try
            {
                HaspFeature feature = HaspFeature.FromFeature(FeatureID);
                hasp = new Hasp(feature);
                
                HaspStatus status = hasp.Login(VendorCode, DefaultScope);

                // Each failed attempt shows its status in a message box, so Login blocks until the
                // user dismisses it.
                if (status != HaspStatus.StatusOk)
                {
                    MessageBox.Show(status.ToString(), "Contoso HASP Error Debug - Scope");
                    status = hasp.Login(VendorCode);//双重验证，通过Login(VendorCode)来验证
                }
                if ( status!=HaspStatus.StatusOk)
                {
                    MessageBox.Show(status.ToString(), "Contoso HASP Error Debug - Broadcast");
                }
                return (int)status;
            }
            catch (Exception ex)
            {
                // Any exception while creating the feature or logging in is reported as
                // SystemError rather than thrown to the caller.
                return (int)HaspStatus.SystemError;
            }
        }

        public void LogOut()
        {
            // This does nothing if Login has never run.
            if (hasp != null)
            {
                hasp.Logout();
            }
        }
    }
}
