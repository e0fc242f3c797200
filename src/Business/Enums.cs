/*
 * Fixed numeric codes for permissions, news status and existence checks.
 */
namespace cms.business
{
    public enum UserPermission
    {
        CTVNews = 1
    }

    public enum NEWS_STATUS
    {
        Processing = 1
    }

    public enum CHECK_EXIST
    {
        Not_Exist = 0,
        Exist = 1
    }
}
