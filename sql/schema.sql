-- The tables and views that module APCH04B reads and writes (SQLite).
create table mesch04h (guid text, ch_no text, ch_date text, st_list text, rtd_lymd text, rtd_ltime text, rtd_luser text);
create table mesch04d1 (guid text, ch_no text, ch_seq text, el_no text, ch_qty1 decimal, ch_qty decimal, rtd_suser text, rtd_cymd text, rtd_ymd text, rtd_time text, rtd_user text);
create table mesch04d2 (guid text, ch_no text, el_no text, ch_qty decimal, rtd_cymd text);
create table mesch01h (ch_no text, ch_sort text, rtd_sure text, st_list text, su_no text, ch_adid text);
create table mesch01d1 (guid text, ch_no text, el_no text, ch_qty decimal);
create table mesch02h (guid text, se_no text, se_date text, re_date text, re_time text, su_no text, ch_adid text);
create table mesch02d1 (guid text, se_no text, se_seq text, ch_no text, ch_seq text, el_no text, se_qty1 decimal, se_qty decimal, rtd_ymd text, rtd_time text, rtd_user text);
create table mesel00h (el_no text, el_safe decimal, el_rate decimal);
create table mesmt00d1 (el_no text, mt_qty decimal);

create view vw_ch04h as select * from mesch04h;
create view vw_ch04d1 as select * from mesch04d1;
create view vw_ch04d2 as select * from mesch04d2;
create view vw_ch01h as select * from mesch01h;
create view vw_ch01d1 as select * from mesch01d1;
