<%-- 登录服务的替身:凭用户编号登录,不验证密码 --%>
<%@ Page Language="C#" Inherits="WACommon.Web.BasePage" %>
<meta charset="utf-8" />
<form>用户编号 <input name="UserID" /></form>
<%
    int userId;
    if (int.TryParse(Request["UserID"], out userId))
    {
        var user = new QuasaLia.WADAL.Users.User().GetModel(userId);
        CurrentUser = user == null ? null : new WACommon.Web.WebUser { UserId = userId, DisplayName = user.NickName };
        Response.Write(user == null ? "没有此用户" : "已登录:" + user.NickName);
    }
%>
