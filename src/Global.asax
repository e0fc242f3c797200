<%@ Application Inherits="CTV.caldaria.com.MvcApplication" Language="C#" %>
