/*
 * Plain models whose property names double as column names. DalBase maps rows and builds its SQL
 * from these names by reflection, so renaming a property also renames the column it reads and
 * writes.
 */
using System;

namespace QuasaLia.WAModel.Projects
{
    public enum MessageStatus { Unreaded }

    public enum NoticeCategory { 项目更新 }

    public class ProjectUpdate
    {
        public int UpdateID { get; set; }
        /// <summary>
        /// Because this is nullable, GetModel converts a non-null ProjectID to int through
        /// Nullable.GetUnderlyingType.
        /// </summary>
        public int? ProjectID { get; set; }
        public int Sequnce { get; set; }
        public string UpdateTitle { get; set; }
        public string UpdateContent { get; set; }
        public bool OnlyBacker { get; set; }
        public DateTime UpdateTime { get; set; }
    }

    public class ProjectNoticeInfo
    {
        public int ObjectID { get; set; }
        public int UserID { get; set; }
        public string Status { get; set; }
        public string NoticeCategory { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// With no properties, DalBase finds no columns to map or write for this type.
    /// </summary>
    public class ProjectNoticeSubscribe { }

    public class Project
    {
        public int UserID { get; set; }
        public string ProjectName { get; set; }
    }
}

namespace QuasaLia.WAModel.Users
{
    public class Active
    {
        public int ActiveTypeId { get; set; }
        public DateTime OccurDate { get; set; }
        public int ProjectId { get; set; }
        public int UpdateId { get; set; }
        public int UserId { get; set; }
    }

    public class User
    {
        public string NickName { get; set; }
    }
}
