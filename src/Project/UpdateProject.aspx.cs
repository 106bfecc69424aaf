/*
 * Code-behind for a page where the signed-in owner of a project lists, adds and edits that
 * project's progress updates. On first load it checks ownership and keeps the project id in view
 * state. The grid's edit command loads one update into the form and records its id. Saving either
 * creates a new update numbered after the project's highest sequence or rewrites the edited one,
 * then, inside one TransactionScope, records an activity, adds subscriber notices and sends an
 * email, before resetting the form and reloading the list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QuasaLia.WAModel.Projects;
using Bingo.Infrastructure.Emails;
using QuasaLia.WAModel.Users;
using System.Transactions;
using QuasaLia.WACommon.Log;

public partial class Project_UpdateProject : WACommon.Web.BasePage
{
    QuasaLia.WADAL.Projects.ProjectUpdate updateDAL = new QuasaLia.WADAL.Projects.ProjectUpdate();
    QuasaLia.WADAL.Users.Active activeDAL = new QuasaLia.WADAL.Users.Active();
    QuasaLia.WADAL.Projects.ProjectNoticeSubscribe pnsDAL = new QuasaLia.WADAL.Projects.ProjectNoticeSubscribe();
    QuasaLia.WADAL.Projects.ProjectNoticeInfo pniDAL = new QuasaLia.WADAL.Projects.ProjectNoticeInfo();
    protected void Page_Load(object sender, EventArgs e)
    {
        Title = "更新报告>>项目管理 - ixlenex";
        if (!IsPostBack)
        {
            if (!CurrentUser.IsAuthenticated)
                this.Response.Redirect("../Account/Login.aspx?MainTab=UserLogin");

            if (Request["ProjectID"] != null)
            {
                int projId = 0;
                // ProjectID is set only when the query value parses and the project's owner is the
                // current user; a missing project gives null from ?. and fails the comparison, so
                // ProjectID stays 0 and no list is bound.
                if (int.TryParse(Request["ProjectID"], out projId) && new QuasaLia.WADAL.Projects.Project().GetModel(projId)?.UserID == CurrentUser.UserId)
                {
                    this.ProjectID = projId;
                    ShowUpdateList();
                }
            }
        }
    }

    private int ProjectID
    {
        // View state carries the id across postbacks; with nothing stored the page works against
        // project 0.
        get { return this.ViewState["ProjectID"] != null ? int.Parse(this.ViewState["ProjectID"].ToString()) : 0; }
        set { this.ViewState["ProjectID"] = value; }
    }

    private int EditingUpdateID
    {
        // Zero means no update is being edited, so the next save creates one; the setter shows the
        // id in lblUpdateID, or blanks the label for 0.
        get { return this.ViewState["EditingUpdateID"] != null ? (int)this.ViewState["EditingUpdateID"] : 0; }
        set
        {
            this.ViewState["EditingUpdateID"] = value;
            if (value != 0)
                this.lblUpdateID.Text = value.ToString();
            else
                this.lblUpdateID.Text = string.Empty;
        }
    }

    private void ShowUpdateList()
    {
        // The filter is built from the id, e.g. project 15 gives "ProjectID=15".
        this.gvUpdateList.DataSource = updateDAL.GetUpdateList("ProjectID=" + ProjectID);
        this.gvUpdateList.DataBind();
    }

    protected void gvUpdateList_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        switch (e.CommandName)
        {
            case "EditUpdate":
                // The row's command argument carries the id of the update to edit.
                int updateId = int.Parse(e.CommandArgument.ToString());
                this.EditingUpdateID = updateId;
                ProjectUpdate update = updateDAL.GetModel(updateId);
                this.txtUpdateDescription.Text = update.UpdateContent;
                this.txtUpdateTitle.Text = update.UpdateTitle;
                this.chkBackerSee.Checked = update.OnlyBacker;
                break;
        }
    }

    protected void btnSaveUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            using (TransactionScope scope = new TransactionScope())
            {
                ProjectUpdate update = null;
                int updateId = 0;
                if (this.EditingUpdateID == 0)
                {
                    update = new ProjectUpdate();
                    // Numbers run per project: if the highest existing sequence is 4, the new
                    // update gets 5.
                    update.Sequnce = updateDAL.GetMaxSequnce(ProjectID) + 1;
                    //为新项目更新编号 采用项目内累加的方式
                    SetUpdateProperty(update);
                    updateId = updateDAL.Add(update);
                }
                else
                {
                    update = updateDAL.GetModel(this.EditingUpdateID);
                    SetUpdateProperty(update);
                    updateDAL.Update(update);
                    updateId = update.UpdateID;
                }

                // Both branches supply the update's id here, so saving an edited update records
                // another activity as well.
                AddActivity(updateId);
                AddNotice(updateId);

                //推送邮件
                ProjectUpdateEmail mail = new ProjectUpdateEmail(update, "no-reply");
                mail.AddEmailDatas("updateNumber", update.Sequnce.ToString());
                QuasaLia.WADAL.Projects.Project projDAL = new QuasaLia.WADAL.Projects.Project();
                var projObj = projDAL.GetModel(update.ProjectID.Value);
                mail.AddEmailDatas("projectName", projObj.ProjectName);
                mail.AddEmailDatas("nickName", CurrentUser.DisplayName);
                mail.AddEmailDatas("updateContent", update.UpdateContent);
                mail.AddEmailDatas("projectId", update.ProjectID.ToString());
                // A failure to send is only logged, so the save still commits.
                try
                {
                    MailServer.Instance.SendWithThread(mail);
                }
                catch (Exception exMail)
                {
                    Logger.WriteErrorLog(exMail);
                }
                // Without Complete, disposing the scope rolls back the update, activity and
                // notices; any exception before this point skips it and lands in the outer catch,
                // leaving the edit state and inputs as they were.
                scope.Complete();
            }
            // Reset only after a successful save, so the next save creates a new update.
            EditingUpdateID = 0;
            ShowUpdateList();
            ClearInputs();
        }
        catch (Exception ex)
        {
            Logger.WriteErrorLog("保存项目更新出错:" + ex);
            Response.Write("保存失败");
        }
    }

    /// <summary>
    /// Each subscription row for the project yields one unread notice pointing at the update.
    /// </summary>
    private void AddNotice(int updateId)
    {
        //添加项目更新通知
        DataTable pnsDt = pnsDAL.GetList("ProjectID=" + this.ProjectID).Tables[0];
        ProjectNoticeInfo pni = null;
        foreach(DataRow row in pnsDt.Rows)
        {
            pni = new ProjectNoticeInfo();
            pni.CreatedTime = DateTime.Now;
            pni.ObjectID = updateId;
            pni.UserID = int.Parse(row["UserID"].ToString());
            pni.Status = MessageStatus.Unreaded.ToString();
            pni.NoticeCategory = NoticeCategory.项目更新.ToString();
            AddProjectNoticeInfo(pni);
        }
    }

    private void AddProjectNoticeInfo(ProjectNoticeInfo pni)
    {
        // A notice is added only if none exists for this update and user, so saving an edited
        // update again does not notify the same subscriber twice.
        if (pniDAL.GetList("ObjectID=" + pni.ObjectID + " and UserID=" + pni.UserID).Tables[0].Rows.Count <= 0)
        {
            pniDAL.Add(pni);
        }
    }

    private void AddActivity(int updateId)
    {
        Active active = new Active();
        active.ActiveTypeId = 2;//项目更新
        active.OccurDate = DateTime.Now;
        active.ProjectId = ProjectID;
        active.UpdateId = updateId;
        active.UserId = CurrentUser.UserId;
        activeDAL.Add(active);
    }

    private void ClearInputs()
    {
        this.txtUpdateTitle.Text = string.Empty;
        this.txtUpdateDescription.Text = string.Empty;
    }

    /// <summary>
    /// Both create and edit pass through here, so the update time is reset to now on every save and
    /// ProjectID comes from view state.
    /// </summary>
    private void SetUpdateProperty(ProjectUpdate update)
    {
        update.OnlyBacker = this.chkBackerSee.Checked;
        update.ProjectID = ProjectID;
        update.UpdateContent = this.txtUpdateDescription.Text;
        update.UpdateTitle = this.txtUpdateTitle.Text;
        update.UpdateTime = DateTime.Now;
    }
}
