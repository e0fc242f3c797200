// Stand-in for the CRM web service (cms.business.com.nortezo.crmservices): customers kept in memory for the
// life of the site. Url is kept as the callers set it; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace cms.business.com.nortezo.crmservices
{
    public class CRMCUSTOMER
    {
        public long CUSTOMERID { get; set; }
        public string FULLNAME { get; set; }
        public string EMAIL { get; set; }
        public string MOBILE { get; set; }
        public string PASSWORD { get; set; }
    }

    public class CRMTGDDService
    {
        private static readonly List<CRMCUSTOMER> Customers = new List<CRMCUSTOMER>();

        public string Url { get; set; }

        public int Count_Forum_Member()
        {
            lock (Customers)
            {
                return Customers.Count;
            }
        }

        // The new CUSTOMERID, or -1 when the e-mail is taken
        public long CRM_CreateCustomer(string strUserName, int intSourceID, int intProvinceID, int intDistrictID, bool bolIsVerified, bool bolIsActived,
            string strLastName, string strFirstName, int intGender, DateTime? dtmBirthday, string strAddress, string strPhone, string strMobile,
            string strEmail, string strIDCard, string strCompany, string strPassword, string strIP)
        {
            lock (Customers)
            {
                if (Find(strEmail) != null)
                {
                    return -1;
                }
                CRMCUSTOMER customer = new CRMCUSTOMER { CUSTOMERID = Customers.Count + 1, FULLNAME = (strLastName + " " + strFirstName).Trim(), EMAIL = strEmail, MOBILE = strMobile, PASSWORD = strPassword };
                Customers.Add(customer);
                return customer.CUSTOMERID;
            }
        }

        // The customer's id, or 0
        public long CheckEmail(string strEmail)
        {
            lock (Customers)
            {
                CRMCUSTOMER customer = Find(strEmail);
                return customer == null ? 0 : customer.CUSTOMERID;
            }
        }

        // 1 when a customer has that mobile number, else 0
        public int CheckMobile(string strMobile)
        {
            lock (Customers)
            {
                return !string.IsNullOrEmpty(strMobile) && Customers.Any(c => c.MOBILE == strMobile) ? 1 : 0;
            }
        }

        // The customer with that e-mail and password, or null
        public CRMCUSTOMER CRM_Login(string strEmail, string strPassword)
        {
            lock (Customers)
            {
                CRMCUSTOMER customer = Find(strEmail);
                return customer != null && customer.PASSWORD == strPassword ? customer : null;
            }
        }

        private static CRMCUSTOMER Find(string strEmail)
        {
            return Customers.FirstOrDefault(c => string.Equals(c.EMAIL, strEmail, StringComparison.OrdinalIgnoreCase));
        }
    }
}
