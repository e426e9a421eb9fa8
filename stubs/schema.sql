-- Stand-in for the SQL Server databases: OCProfile and WebAdmin in MariaDB's dialect, with the stored
-- procedures the code calls and sample users.
CREATE DATABASE OCProfile;
CREATE DATABASE WebAdmin;
GRANT ALL ON OCProfile.* TO ft@localhost IDENTIFIED BY 'ft';
GRANT ALL ON WebAdmin.* TO ft@localhost;
CREATE TABLE OCProfile.tblUser (UserCode VARCHAR(50) PRIMARY KEY, UserName VARCHAR(100));
INSERT INTO OCProfile.tblUser VALUES ('C001', 'Asha Rao'), ('O''Neil', 'Liam O''Neil');
CREATE TABLE WebAdmin.tblUser (UserCode VARCHAR(50) PRIMARY KEY, UserName VARCHAR(100));
INSERT INTO WebAdmin.tblUser VALUES ('C001', 'Asha Rao (WebAdmin)');
CREATE TABLE WebAdmin.tblSessionWebAdmin (UserId VARCHAR(50), Category VARCHAR(10), IpAddress VARCHAR(50));
CREATE TABLE WebAdmin.tblStreamingSession (UserId VARCHAR(50), GroupId VARCHAR(50));
CREATE TABLE WebAdmin.tblSession (UserId VARCHAR(50), GroupId VARCHAR(50));
CREATE PROCEDURE OCProfile.stp_GetUserName(pUserCode VARCHAR(50))
    SELECT UserName FROM OCProfile.tblUser WHERE UserCode = pUserCode;
-- The group code comes always empty from the caller.
CREATE PROCEDURE WebAdmin.stp_WAGetUserName(pUserCode VARCHAR(50), pGroupCode VARCHAR(50))
    SELECT UserName FROM WebAdmin.tblUser WHERE UserCode = pUserCode;
CREATE PROCEDURE WebAdmin.stp_DeleteSessionWebAdmin(pUserId VARCHAR(50), pCategory VARCHAR(10), pIpAddress VARCHAR(50))
    DELETE FROM WebAdmin.tblSessionWebAdmin WHERE UserId = pUserId AND Category = pCategory AND IpAddress = pIpAddress;
CREATE PROCEDURE WebAdmin.stp_DeleteStreamingSession(pUserId VARCHAR(50), pGroupId VARCHAR(50))
    DELETE FROM WebAdmin.tblStreamingSession WHERE UserId = pUserId AND GroupId = pGroupId;
CREATE PROCEDURE WebAdmin.stp_DeleteSession(pUserId VARCHAR(50), pGroupId VARCHAR(50))
    DELETE FROM WebAdmin.tblSession WHERE UserId = pUserId AND GroupId = pGroupId;
