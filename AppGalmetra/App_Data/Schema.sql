-- Schema of the application database: tables, the views UsersV and UsersTenantV, and the stored procedures the site calls.
-- Run against an existing, empty database; batches are separated by GO lines.

create table Tenant (
	id int identity(1,1) primary key,
	name nvarchar(100) not null,
	isDynamic bit not null default 0,
	filterField nvarchar(50) not null default '',
	filter nvarchar(255) not null default ''
)
GO

create table Security (
	id int identity(1,1) primary key,
	userName nvarchar(100) not null,
	password nvarchar(100) not null,
	tenantID int null
)
GO

create table TenantUserMap (
	tenantFk int not null,
	userID nvarchar(100) not null,
	primary key (tenantFk, userID)
)
GO

create table TenantSiteMap (
	tenantFk int not null,
	siteFk uniqueidentifier not null,
	primary key (tenantFk, siteFk)
)
GO

create table Directory (
	id int identity(1,1) primary key,
	name nvarchar(100) not null,
	tenantFk int not null
)
GO

create table DirectoryField (
	id int identity(1,1) primary key,
	directoryID int not null,
	fieldName nvarchar(100) not null,
	fieldNumber int not null,
	fieldType int not null default 0,
	directoryListRole int not null default 0,
	searchFieldRole int not null default 0
)
GO

-- Column order is read by ordinal: field<n> sits at ordinal n + 1.
create table DirectoryRow (
	id int identity(1,1) primary key,
	directoryID int not null,
	field1 nvarchar(255) null,
	field2 nvarchar(255) null,
	field3 nvarchar(255) null,
	field4 nvarchar(255) null,
	field5 nvarchar(255) null,
	field6 nvarchar(255) null,
	field7 nvarchar(255) null,
	firstSearchCode int not null default 0,
	secondSearchCode int not null default 0,
	thirdSearchCode int not null default 0
)
GO

create table DirectorySiteMap (
	directoryFk int not null,
	siteFk uniqueidentifier not null,
	primary key (directoryFk, siteFk)
)
GO

create table Device (
	pkid uniqueidentifier not null primary key,
	name nvarchar(100) not null,
	description nvarchar(255) null,
	model nvarchar(50) null,
	devicePoolFk uniqueidentifier null,
	callingSearchSpaceFk uniqueidentifier null,
	clusterNumber int not null default 0
)
GO

-- Inserted without a column list: the order pkid, name, clusterNumber is fixed.
create table DevicePool (
	pkid uniqueidentifier not null primary key,
	name nvarchar(100) not null,
	clusterNumber int not null
)
GO

-- Inserted without a column list: the order pkid, name, clusterNumber is fixed.
create table CallingSearchSpace (
	pkid uniqueidentifier not null primary key,
	name nvarchar(100) not null,
	clusterNumber int not null
)
GO

create table EndUserDeviceMap (
	pkid uniqueidentifier not null primary key,
	fkEndUser uniqueidentifier not null,
	fkDevice uniqueidentifier not null
)
GO

create table CUCMSiteDetails (
	id int identity(1,1) primary key,
	address nvarchar(255) null,
	userName nvarchar(100) null,
	password nvarchar(100) null,
	siteCode nvarchar(50) null,
	location nvarchar(100) null,
	siteAddress nvarchar(255) null,
	prefix nvarchar(50) null,
	clusterNumber int not null,
	cucmVersion int not null,
	cmid uniqueidentifier null,
	label nvarchar(100) null,
	clusterUserCount int not null default 0,
	siteUserCount int not null default 0
)
GO

create table DataSources (
	dataSource_guid uniqueidentifier not null primary key default newid(),
	dataSourceName nvarchar(255) null,
	dataSourceLabel nvarchar(100) null,
	dataSourceType nvarchar(50) null,
	lastQueryTime datetime null,
	serverIpAddress nvarchar(255) null,
	serverIpPort int null,
	userName nvarchar(255) null,
	password nvarchar(255) null,
	adFilter nvarchar(1000) null,
	userCount int not null default 0
)
GO

-- Text columns have a finite length: the import cuts values to the column's MaxLength.
create table LdapUsers (
	user_guid uniqueidentifier not null primary key,
	dataSource_guid uniqueidentifier not null,
	updateTime datetime not null,
	dn nvarchar(1000) null default '',
	cn nvarchar(255) null default '',
	givenName nvarchar(100) null default '',
	sn nvarchar(100) null default '',
	telephoneNumber nvarchar(64) null default '',
	homePhone nvarchar(64) null default '',
	ipPhone nvarchar(64) null default '',
	mobile nvarchar(64) null default '',
	pager nvarchar(64) null default '',
	facsimileTelephoneNumber nvarchar(64) null default '',
	company nvarchar(100) null default '',
	department nvarchar(100) null default '',
	city nvarchar(128) null default '',
	title nvarchar(128) null default '',
	mail nvarchar(255) null default '',
	wWWHomePage nvarchar(255) null default '',
	physicalDeliveryOfficeName nvarchar(128) null default '',
	clusterNumber int not null default 0,
	firstNameCode int not null default 0,
	lastNameCode int not null default 0,
	filterCode int not null default 0,
	initials nvarchar(10) null default '',
	st nvarchar(128) null default '',
	streetAddress nvarchar(255) null default '',
	jpegPhoto varbinary(max) null,
	thumbnailPhoto varbinary(max) null,
	attr1 nvarchar(255) null default '',
	attr2 nvarchar(255) null default '',
	attr3 nvarchar(255) null default '',
	attr4 nvarchar(255) null default '',
	attr5 nvarchar(255) null default '',
	attr6 nvarchar(255) null default '',
	attr7 nvarchar(255) null default '',
	attr8 nvarchar(255) null default '',
	attr9 nvarchar(255) null default '',
	attr10 nvarchar(255) null default '',
	attr11 nvarchar(255) null default '',
	attr12 nvarchar(255) null default ''
)
GO

-- Default columns (givenName, sn, no filter column, telephoneNumber / mobile / homePhone); the configuration wizard rebuilds it for the chosen columns.
create view UsersV as
select
	convert(nvarchar(36), LdapUsers.user_guid) userId,
	LdapUsers.givenName firstName,
	LdapUsers.sn lastName,
	N'' filter,
	LdapUsers.telephoneNumber phoneNumber,
	LdapUsers.telephoneNumber officePhoneNumber,
	LdapUsers.mobile mobilePhoneNumber,
	LdapUsers.homePhone otherPhoneNumber,
	LdapUsers.dn,
	LdapUsers.dataSource_guid,
	LdapUsers.clusterNumber,
	LdapUsers.firstNameCode,
	LdapUsers.lastNameCode,
	LdapUsers.filterCode,
	coalesce(DataSources.dataSourceLabel, N'') dataSourceLabel
from LdapUsers
left join DataSources on DataSources.dataSource_guid = LdapUsers.dataSource_guid
GO

-- One row per user and tenant (tenantFk is null for a user in no tenant).
create view UsersTenantV as
select
	UsersV.userId,
	UsersV.firstName,
	UsersV.lastName,
	UsersV.filter,
	UsersV.phoneNumber,
	UsersV.officePhoneNumber,
	UsersV.mobilePhoneNumber,
	UsersV.otherPhoneNumber,
	UsersV.dn,
	UsersV.dataSource_guid,
	UsersV.clusterNumber,
	UsersV.firstNameCode,
	UsersV.lastNameCode,
	UsersV.filterCode,
	UsersV.dataSourceLabel,
	coalesce((select min(CUCMSiteDetails.label) from CUCMSiteDetails where CUCMSiteDetails.clusterNumber = UsersV.clusterNumber), N'') label,
	TenantUserMap.tenantFk
from UsersV
left join TenantUserMap on TenantUserMap.userID = UsersV.userId
GO

-- All sites (device pools and calling search spaces); isSelected marks the tenant's sites.
create procedure getTenantSites @tenantFk int
as
select DevicePool.pkid, DevicePool.name,
	coalesce((select min(CUCMSiteDetails.label) from CUCMSiteDetails where CUCMSiteDetails.clusterNumber = DevicePool.clusterNumber), N'') label,
	case when DevicePool.pkid in (select TenantSiteMap.siteFk from TenantSiteMap where TenantSiteMap.tenantFk = @tenantFk) then 1 else 0 end isSelected
from DevicePool
union all
select CallingSearchSpace.pkid, CallingSearchSpace.name,
	coalesce((select min(CUCMSiteDetails.label) from CUCMSiteDetails where CUCMSiteDetails.clusterNumber = CallingSearchSpace.clusterNumber), N'') label,
	case when CallingSearchSpace.pkid in (select TenantSiteMap.siteFk from TenantSiteMap where TenantSiteMap.tenantFk = @tenantFk) then 1 else 0 end isSelected
from CallingSearchSpace
GO

-- The sites of the directory's tenant; isSelected marks the directory's sites.
create procedure getDirectorySites @directoryID int
as
select DevicePool.pkid, DevicePool.name,
	coalesce((select min(CUCMSiteDetails.label) from CUCMSiteDetails where CUCMSiteDetails.clusterNumber = DevicePool.clusterNumber), N'') label,
	case when DevicePool.pkid in (select DirectorySiteMap.siteFk from DirectorySiteMap where DirectorySiteMap.directoryFk = @directoryID) then 1 else 0 end isSelected
from DevicePool
where DevicePool.pkid in (select TenantSiteMap.siteFk from TenantSiteMap inner join Directory on Directory.tenantFk = TenantSiteMap.tenantFk where Directory.id = @directoryID)
union all
select CallingSearchSpace.pkid, CallingSearchSpace.name,
	coalesce((select min(CUCMSiteDetails.label) from CUCMSiteDetails where CUCMSiteDetails.clusterNumber = CallingSearchSpace.clusterNumber), N'') label,
	case when CallingSearchSpace.pkid in (select DirectorySiteMap.siteFk from DirectorySiteMap where DirectorySiteMap.directoryFk = @directoryID) then 1 else 0 end isSelected
from CallingSearchSpace
where CallingSearchSpace.pkid in (select TenantSiteMap.siteFk from TenantSiteMap inner join Directory on Directory.tenantFk = TenantSiteMap.tenantFk where Directory.id = @directoryID)
GO

-- Users matching the LIKE patterns; label is the cluster label or the data source label; isSelected marks the tenant's users.
create procedure getUsers @tenantID int, @firstNamePattern nvarchar(255), @lastNamePattern nvarchar(255), @filterPattern nvarchar(255), @phonePattern nvarchar(255), @labelPattern nvarchar(255), @dnPattern nvarchar(255), @typeCUCMDirect bit
as
select distinct UsersTenantV.userId, UsersTenantV.lastName, UsersTenantV.firstName, UsersTenantV.phoneNumber, UsersTenantV.filter, UsersTenantV.label, UsersTenantV.dataSourceLabel, UsersTenantV.dn,
	case when UsersTenantV.userId in (select TenantUserMap.userID from TenantUserMap where TenantUserMap.tenantFk = @tenantID) then 1 else 0 end isSelected
from UsersTenantV
where UsersTenantV.firstName like @firstNamePattern
	and UsersTenantV.lastName like @lastNamePattern
	and UsersTenantV.filter like @filterPattern
	and UsersTenantV.phoneNumber like @phonePattern
	and UsersTenantV.dn like @dnPattern
	and case when @typeCUCMDirect = 1 then UsersTenantV.label else UsersTenantV.dataSourceLabel end like @labelPattern
order by UsersTenantV.lastName, UsersTenantV.firstName
GO
