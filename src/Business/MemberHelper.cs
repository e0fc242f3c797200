/*
 * Signs collaborators in against the CRM web service and keeps the returned customer in the
 * session, under the key named by the setting "UsrSessionName". UserLogedIn reads that same key,
 * so both depend on one setting.
 */
using System.Configuration;
using System.Web;
using cms.business.com.nortezo.crmservices;

namespace cms.business
{
    public class MemberHelper
    {
        public static readonly MemberHelper Current = new MemberHelper();

        // The customer signed in on this session, or null
        public CRMCUSTOMER UserLogedIn
        {
            get { return HttpContext.Current.Session[ConfigurationManager.AppSettings["UsrSessionName"]] as CRMCUSTOMER; }
        }

        public static bool LogIn(string email, string password, bool remember)
        {
            // The service address is read from "CRM.WebService.URL" on each call.
            CRMCUSTOMER customer = new CRMTGDDService() { Url = ConfigurationManager.AppSettings["CRM.WebService.URL"] }.CRM_Login(email, password);
            if (customer == null)
            {
                return false;
            }
            HttpContext.Current.Session[ConfigurationManager.AppSettings["UsrSessionName"]] = customer;
            return true;
        }
    }
}
