create table [User] (UserID integer primary key, NickName text, Email text);
create table Project (ProjectID integer primary key, ProjectName text, UserID int);
create table ProjectNoticeSubscribe (ProjectID int, UserID int);
create table ProjectUpdate (UpdateID integer primary key, ProjectID int, Sequnce int, UpdateTitle text, UpdateContent text, OnlyBacker bit, UpdateTime datetime);
create table ProjectNoticeInfo (ObjectID int, UserID int, Status text, NoticeCategory text, CreatedTime datetime);
create table Active (ActiveTypeId int, OccurDate datetime, ProjectId int, UpdateId int, UserId int);
