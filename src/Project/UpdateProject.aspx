<%@ Page Language="C#" CodeFile="UpdateProject.aspx.cs" Inherits="Project_UpdateProject" %>
<head runat="server"><meta charset="utf-8" /></head>
<form runat="server">
<asp:GridView ID="gvUpdateList" runat="server" AutoGenerateColumns="false" OnRowCommand="gvUpdateList_RowCommand">
<Columns>
<asp:BoundField DataField="Sequnce" HeaderText="编号" />
<asp:BoundField DataField="UpdateTitle" HeaderText="标题" />
<asp:TemplateField><ItemTemplate>
<asp:Button ID="btnEdit" runat="server" CommandName="EditUpdate" CommandArgument='<%# Eval("UpdateID") %>' Text="编辑" />
</ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<asp:Label ID="lblUpdateID" runat="server" />
标题 <asp:TextBox ID="txtUpdateTitle" runat="server" />
内容 <asp:TextBox ID="txtUpdateDescription" runat="server" TextMode="MultiLine" />
<asp:CheckBox ID="chkBackerSee" runat="server" Text="仅支持者可见" />
<asp:Button ID="btnSaveUpdate" runat="server" Text="保存" OnClick="btnSaveUpdate_Click" />
</form>
