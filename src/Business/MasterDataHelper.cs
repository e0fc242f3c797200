using System.Linq;
using cms.business.CMS.NewsSvc;

namespace cms.business
{
    public class MasterDataHelper
    {
        public static readonly MasterDataHelper Current = new MasterDataHelper();

        // The members of a group are the customer ids in the setting "UserGroup." + the group's name
        public bool GetUserGroup(long customerId, int groupId)
        {
            string members = ConfigHelper.GetString("UserGroup." + (UserPermission)groupId) ?? "";
            return members.Split(',').Any(m => m.Trim() == customerId.ToString());
        }

        public bool CheckExistName(string name, int type, int siteId)
        {
            return new NewsService().CheckExistName(name, type, siteId);
        }
    }
}
