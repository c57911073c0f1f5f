-- The account provisioning queue read and written by MsgInOutService.
create table if not exists MsgOut (
    Id int not null auto_increment primary key,
    Cmd int null,
    TicketId int null,
    ExecuteInProd bit not null default 0,
    FirstName nvarchar(200) null,
    LastName nvarchar(200) null,
    Title nvarchar(200) null,
    Company nvarchar(200) null,
    Location nvarchar(200) null,
    Phone nvarchar(100) null,
    MobilePhone nvarchar(100) null,
    Manager nvarchar(200) null,
    ManagedBy nvarchar(200) null,
    ExternalEmail nvarchar(200) null,
    MainRole nvarchar(200) null,
    StartDate datetime null,
    EndDate datetime null,
    EndAction int null,
    IntStatus int null,
    Role nvarchar(200) null,
    ADGroups nvarchar(1000) null,
    UserName nvarchar(200) null,
    CreateEmail int null,
    CmdExecuteDate datetime null
);

create table if not exists MsgIn (
    Id int not null auto_increment primary key,
    TicketId int not null,
    UserName nvarchar(200) null,
    Email nvarchar(200) null,
    Pwd nvarchar(200) null,
    IntStatus int not null default 0,
    ErrorMessage nvarchar(2000) null
);
