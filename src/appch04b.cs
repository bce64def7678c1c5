/*
 * Runs the server side of a document made of a header table, mesch04h, and two detail tables,
 * mesch04d1 and mesch04d2. Each operation reads its inputs from Odb.GetParam and works through the
 * table wrappers or through SQL built in place. It puts results into Odb.SendParam under a table
 * name or key and returns SendParam. Exceptions go to OnAppBaseError, and Odb is closed in a
 * finally block. Several operations wrap their work in BeginTran and Commit, and TranNo and
 * TranToPlan also call Rollback on an exception.
 */
using System;

using System.Data;
using Obdalin.Framework;
using Obdalin.DBAccess;
using Obdalin.APCommon;

namespace Obdalin.Applib.APCH04B
{
    public class appch04b: AppBase
    {
        /// <summary>
        /// AppProxy uses this form and creates a new handler for each call.
        /// </summary>
        public appch04b(ExchData exData) : base(exData) { }
        /// <summary>
        /// Builds the handler around an existing DbAccess instead of an exchange package.
        /// </summary>
        public appch04b(DbAccess Odb) : base(Odb) { }

        /// <summary>
        /// Reads the header through mesch04h.GetData inside a transaction and returns it under the
        /// key mesch04h. Commit is reached only if the read succeeds.
        /// </summary>
        public ExchData GetDataH()
        {
            try
            {

                Odb.BeginTran();

                mesch04h mesdta = new mesch04h(Odb);

                ExchTable objData = mesdta.GetData();

                Odb.SendParam["mesch04h"] = objData;

                Odb.Commit();

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");                            
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        public ExchData GetBrowH()
        {
            try
            {
                // Sqlwhere is appended as the whole where clause, so the caller must send a
                // complete condition. The result holds at most 50 rows ordered by st_list.
                string ch_no = Odb.GetParam["ch_no"].ToString();
                string Sqlwhere = Odb.GetParam["Sqlwhere"].ToString();

                string sql = "select top 50 * from vw_ch04h where " + Sqlwhere + "  order by st_list";


                if (ch_no != "")
                {
                    sql = "select top 50 * from vw_ch04h where " + Sqlwhere + "  order by st_list";
                }



                // The result is stored under the returned table's own name rather than a fixed
                // key.
                ExchTable objData = Odb.ExecuteExchTable("mesch04h", "guid", sql);
                Odb.SendParam[objData.TableName] = objData;

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }


        /// <summary>
        /// Asks mesch04h for a row through GetGuid and returns it under mesch04h. Unlike GetDataH,
        /// it opens no transaction.
        /// </summary>
        public ExchData GetGuidH()
        {
            try
            {


                mesch04h mesdta = new mesch04h(Odb);

                ExchTable objData = mesdta.GetGuid();

                Odb.SendParam["mesch04h"] = objData;

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }


        /// <summary>
        /// Deletes through mesch04h.Delete with no transaction opened here. Nothing is added to
        /// SendParam in this method.
        /// </summary>
        public ExchData DelDataH()
        {
            try
            {
                mesch04h mesdta = new mesch04h(Odb);

                mesdta.Delete();

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        /// <summary>
        /// Saves through mesch04h.SaveData and returns the table it gives back under mesch04h.
        /// </summary>
        public ExchData SaveDataH()
        {
            try
            {
                mesch04h mesdta = new mesch04h(Odb);

                ExchTable objData = mesdta.SaveData();

                Odb.SendParam["mesch04h"] = objData;

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }
        /// <summary>
        /// Returns the current user's mesch04d1 rows for one ch_no, creating them first if the user
        /// has none. Example: if ch_no has three rows in mesch04d2 and user U has no mesch04d1 rows
        /// for it, three rows are copied with new guids and rtd_suser U, then reread. A second call
        /// finds those rows and copies nothing, even if mesch04d2 has changed since.
        /// </summary>
        public ExchData GetDataD1()
        {
            try
            {
                Odb.BeginTran();

                // Single quotes are doubled so the value stays inside the SQL string literal, so
                // O'K is sent as O''K.
                string ch_no = Odb.GetParam["ch_no"].ToString().Replace("'", "''");
                string rtd_suser = Odb.UserInfo.UserNo;

                string cmd = "select * from vw_ch04d1 where ch_no='" + ch_no + "' and rtd_suser='" + rtd_suser + "'";
                ExchTable exT = Odb.ExecuteExchTable("mesch04d1", "guid", cmd);


                if (exT.DataTable.Rows.Count == 0)
                {
                    // Copies every mesch04d2 row of this ch_no, keeping its el_no, ch_qty and
                    // rtd_cymd and stamping the current user as rtd_suser.
                    cmd = "insert into mesch04d1(guid,ch_no,el_no,ch_qty,rtd_suser,rtd_cymd) select newid(),ch_no,el_no,ch_qty,'" + rtd_suser + "',rtd_cymd  from mesch04d2 where ch_no='" + ch_no + "'";

                    Odb.ExecuteNonQuery(cmd);

                    // Rereads through the view so the returned table carries the view's columns
                    // for the rows just inserted. The select, insert and reread share one
                    // transaction.
                    cmd = "select * from vw_ch04d1 where ch_no='" + ch_no + "' and rtd_suser='" + rtd_suser + "'";
                    exT = Odb.ExecuteExchTable("mesch04d1", "guid", cmd);

                }

                Odb.SendParam["mesch04d1"] = exT;

                Odb.Commit();

            }
            catch (Exception ex)
            {
                OnAppBaseError(ex, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }


        /// <summary>
        /// Deletes mesch04d1 rows through its wrapper, which is keyed on guid.
        /// </summary>
        public ExchData DelDataD1()
        {
            try
            {
                mesch04d1 mesdta = new mesch04d1(Odb);

                mesdta.Delete();

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        /// <summary>
        /// Saves mesch04d1 edits and returns the wrapper's result under mesch04d1.
        /// </summary>
        public ExchData SaveDataD1()
        {
            try
            {
                mesch04d1 mesdta = new mesch04d1(Odb);

                ExchTable objData = mesdta.SaveData();

                Odb.SendParam["mesch04d1"] = objData;

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }
        /// <summary>
        /// Reads mesch04d2 through its wrapper and returns it under mesch04d2. GetDataD1 uses these
        /// rows as the source for its per-user copies.
        /// </summary>
        public ExchData GetDataD2()
        {
            try
            {
                mesch04d2 mesdta = new mesch04d2(Odb);

                ExchTable objData = mesdta.GetData();

                Odb.SendParam["mesch04d2"] = objData;

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        /// <summary>
        /// Same pattern as DelDataD1, applied to mesch04d2.
        /// </summary>
        public ExchData DelDataD2()
        {
            try
            {
                mesch04d2 mesdta = new mesch04d2(Odb);

                mesdta.Delete();

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        /// <summary>
        /// Same pattern as SaveDataD1, applied to mesch04d2.
        /// </summary>
        public ExchData SaveDataD2()
        {
            try
            {
                mesch04d2 mesdta = new mesch04d2(Odb);

                ExchTable objData = mesdta.SaveData();

                Odb.SendParam["mesch04d2"] = objData;

            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        /// <summary>
        /// Lists the ch_no values from vw_ch01h that have rtd_sure 'Y', the fixed st_list status
        /// text and the requested ch_sort. They are returned as a string array under LSTSTR, and no
        /// match gives a zero-length array rather than null.
        /// </summary>
        public ExchData GetNoSure()
        {
            try
            {
                string ch_sort = Odb.GetParam["ch_sort"].ToString().Replace("'", "''");

                string sql = "select ch_no from vw_ch01h where rtd_sure = 'Y' and st_list='已审核' and ch_sort='" + ch_sort + "'";

                DataTable tbl = Odb.ExecuteQuery(sql);

                string[] strArray = new string[tbl.Rows.Count];

                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    strArray[i] = tbl.Rows[i][0].ToString();
                }

                // The values are already copied into the array, so the table can be disposed
                // before returning.
                tbl.Dispose();

                Odb.SendParam["LSTSTR"] = strArray;
            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        /// <summary>
        /// Sets st_list to 'C' on the header of one ch_no and stamps rtd_lymd, rtd_ltime and
        /// rtd_luser with the server date, time and user. It runs as a single update with no
        /// explicit transaction.
        /// </summary>
        public ExchData DoSureB()
        {
            try
            {
                string rtd_lymd = Odb.APDateTime.DateYmd;
                string rtd_ltime = Odb.APDateTime.TimeHms;
                string rtd_user = Odb.UserInfo.UserNo;

                string ch_no = (string)Odb.GetParam["ch_no"];
                // The null check lets a missing ch_no reach the SQL as empty text instead of
                // throwing on Replace.
                if (ch_no != null) ch_no = ch_no.Replace("'", "''");



                string sql = "update mesch04h set  st_list = 'C', rtd_lymd = '" + rtd_lymd
                    + "', rtd_ltime = '" + rtd_ltime
                    + "', rtd_luser = '" + rtd_user
                    + "' where ch_no = '" + ch_no + "'";
                Odb.ExecuteNonQuery(sql);
            }
            catch (Exception e)
            {
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

        /// <summary>
        /// Turns one ch_no into a mesch02h header and mesch02d1 detail rows. se_no is drawn before
        /// the transaction starts, from the same AutoNOA numbering TranToPlan uses but against
        /// mesch02h.se_no.
        /// </summary>
        public ExchData TranNo()
        {
            string se_no = Serverlib.AutoNOA(Odb, Odb.APDateTime.DateYmd, "CH", "A", "mesch02h", "se_no", "");

            try
            {
                Odb.BeginTran();

                string ch_no = Odb.GetParam["ch_no"].ToString().Replace("'", "''");

                string sql = " select * from vw_ch01d1 where ch_no ='" + ch_no + "' ";

                DataTable tbl = Odb.ExecuteQuery(sql);

                // vw_ch01d1 is read only to check that ch_no has detail rows. With none, the
                // method returns null, and the finally block still closes Odb.
                if (tbl.Rows.Count > 0)
                {
                    sql = "select * from vw_ch01h where ch_no ='" + ch_no + "'";
                    DataTable tblH = Odb.ExecuteQuery(sql);

                    // A header row is added only when this table comes back empty (Eof).
                    ExchTable exTable = Odb.ExecuteExchTable("mesch02h");

                    if (exTable.Eof)
                    {
                        exTable.PreInsert();
                        exTable["se_no"] = se_no;
                        exTable["se_date"] = Odb.APDateTime.DateYmd;
                        // re_date is seven days after today, so a run on the 1st gives the 8th.
                        // re_time is fixed at 12:00.
                        exTable["re_date"] = DateUtil.AddDays(Odb.APDateTime.DateYmd,7);
                        exTable["re_time"] = "12:00";
                        // su_no and ch_adid come from the first vw_ch01h row. If ch_no has no
                        // header row, indexing Rows[0] throws and the catch rolls back.
                        exTable["su_no"] = tblH.Rows[0]["su_no"].ToString();
                        exTable["ch_adid"] = tblH.Rows[0]["ch_adid"].ToString();

                        Odb.ExecuteUpdate(exTable);
                    }

                    string rtd_ymd = Odb.APDateTime.DateYmd;
                    string rtd_time = Odb.APDateTime.TimeHms;
                    string rtd_user = Odb.UserInfo.UserNo;




                    // Copies each mesch04d1 row of this ch_no into mesch02d1 under the new se_no:
                    // ch_qty1 becomes se_qty1, ch_qty becomes se_qty and ch_seq fills se_seq.
                    // There is no rtd_suser filter, so rows of every user are taken.
                    sql = "insert into mesch02d1   (guid,se_no,se_seq,ch_no,ch_seq,el_no,se_qty1,se_qty,rtd_ymd,rtd_time,rtd_user)  "
                    + "select newid() guid,'"+se_no
                    +"' se_no,ch_seq,ch_no,ch_seq,el_no,ch_qty1,ch_qty se_qty,'" + rtd_ymd + "' rtd_ymd,'" + rtd_time + "' rtd_time,'" + rtd_user + "' rtd_user " 
                    +" from mesch04d1 where ch_no ='"+ch_no+"'";

                    Odb.ExecuteNonQuery(sql);
                }
                else
                {
                    return null;
                }
                Odb.Commit();
            }
            catch (Exception e)
            {
                // Rollback runs before the error is reported, so neither the new header nor the
                // copied rows are kept.
                Odb.Rollback();
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;

        }

        /// <summary>
        /// Creates one mesch04h document with a mesch04d1 row for each item in mesel00h whose
        /// el_safe is above its stock. Stock is the sum of mt_qty in mesmt00d1 for that el_no, or 0
        /// when it has none. If no item qualifies, nothing is inserted and the empty transaction is
        /// committed.
        /// </summary>
        public ExchData TranToPlan()
        {

            string ch_seq = string.Empty;//标识序列号
            string ch_no = "";
            try
            {
                Odb.BeginTran();

                string sql = " select a.el_no,a.el_safe,a.el_rate,isnull(b.mt_qty,0) mt_qty " +
                            " from mesel00h a left outer join (select el_no,sum(mt_qty) mt_qty from mesmt00d1 group by el_no) b " +
                            " on a.el_no = b.el_no where a.el_safe > isnull(b.mt_qty,0) ";

                DataTable tbl = Odb.ExecuteQuery(sql);

                if (tbl.Rows.Count > 0)
                {
                    // The number is drawn only once items are found, so a run with no shortage
                    // uses no ch_no.
                    ch_no = Serverlib.AutoNOA(Odb, Odb.APDateTime.DateYmd, "CH", "A", "mesch04h", "ch_no", "");

                    ExchTable exTable = Odb.ExecuteExchTable("mesch04h");

                    if (exTable.Eof)
                    {
                        exTable.PreInsert();
                        exTable["ch_no"] = ch_no;
                        exTable["ch_date"] = Odb.APDateTime.DateYmd;
                        Odb.ExecuteUpdate(exTable);
                    }

                    string rtd_ymd = Odb.APDateTime.DateYmd;
                    string rtd_time = Odb.APDateTime.TimeHms;
                    string rtd_user = Odb.UserInfo.UserNo;

                    foreach (DataRow dr in tbl.Rows)
                    {
                        string el_no = dr["el_no"].ToString();

                        int mt_qty = ValidateUtil.ToInt32(dr["mt_qty"]);

                        // el_rate is at least 1, so a missing or zero rate means packs of one and
                        // avoids division by zero.
                        int el_rate = Math.Max(ValidateUtil.ToInt32(dr["el_rate"]), 1);

                        // el_safe is rounded to a whole number through its text form; for example,
                        // 12.6 becomes 13.
                        int el_safe = ValidateUtil.ToInt32(ValidateUtil.ToDecimal(dr["el_safe"]).ToString("0"));

                        // Worked example: el_safe 25, mt_qty 7 and el_rate 5 give a shortfall of
                        // 18. 18 / 5 = 3 with remainder 3, so mt_bqty1 becomes 4 packs and mt_bqty
                        // becomes 20.
                        int mt_bqty1 = (el_safe - mt_qty) / el_rate;

                        //如果有余数就多包1包
                        if ((el_safe - mt_qty) % el_rate > 0) mt_bqty1++;

                        int mt_bqty = mt_bqty1 * el_rate;

                        // Sequence numbers run 0001, 0002 and so on as four-digit text within this
                        // ch_no. After 9999 the format gives 10000.
                        if (ch_seq == string.Empty)
                        {
                            ch_seq = "0001";
                        }
                        else
                        {
                            ch_seq = (ValidateUtil.ToInt32(ch_seq) + 1).ToString("0000");
                        }
                        // Quantities are written as quoted text and left to the database to
                        // convert to the column types.
                        sql = "insert into mesch04d1   (guid,ch_no,ch_seq,el_no,ch_qty1,ch_qty,rtd_ymd,rtd_time,rtd_user)  "
                                        + "values (  newid(),'" + ch_no + "','" + ch_seq + "','" + el_no + "','" + mt_bqty1 + "','" + mt_bqty + "','" + rtd_ymd + "','" + rtd_time + "','" + rtd_user + "') ";

                        Odb.ExecuteNonQuery(sql);
                    }
                }

                Odb.Commit();
            }
            catch (Exception e)
            {
                Odb.Rollback();
                OnAppBaseError(e, "");
            }
            finally
            {
                Odb.Close();
            }

            return Odb.SendParam;
        }

    }

}
