-- 聊天室数据库: mysql -u root < chattingroom.sql
CREATE DATABASE IF NOT EXISTS chattingroom CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'ChattingRoom'@'localhost' IDENTIFIED BY 'YOUR_PASSWORD';
GRANT ALL PRIVILEGES ON chattingroom.* TO 'ChattingRoom'@'localhost';
USE chattingroom;

-- 用户信息
CREATE TABLE IF NOT EXISTS logininfo (
    username VARCHAR(20) NOT NULL PRIMARY KEY,
    password VARCHAR(20) NOT NULL,
    emailaddr VARCHAR(100) NOT NULL,
    HeadID INT NOT NULL DEFAULT 1,
    Sign VARCHAR(255) NOT NULL DEFAULT ''
);

-- 聊天记录
CREATE TABLE IF NOT EXISTS message (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FromUserID VARCHAR(20) NOT NULL,
    ToUserID VARCHAR(20) NOT NULL,
    Message TEXT NOT NULL,
    MessageTypeID INT NOT NULL,
    MessageDateTime VARCHAR(40) NOT NULL
);
