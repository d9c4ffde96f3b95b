/*
 * Backs a modal dialog that edits one destination record. The constructor runs Query at once,
 * which loads the row for Id into the Data dictionary and, when Id is set, loads the destination's
 * postcodes into Postcode as one newline-separated string. Save reads the fields back out of Data,
 * adds the Postcode text, and posts them as JSON to an add or update endpoint chosen by whether
 * the loaded ID is null. On success it closes the window with DialogResult true, and Cancel closes
 * it with false. Setting Id does not reload, so Query must run again after Id changes to load that
 * record.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.LineChinel
{
    public class DestinationEditViewModel : NotificationObject
    {

        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }

        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// Null means no record is selected. The setter only notifies and never triggers Query.
        /// </summary>
        int? _id;

        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        /// <summary>
        /// Holds one row as values keyed by column name. Save indexes it by the keys ID, CODE,
        /// NAME, POSTCODE_EXPRESSION, PHONE_EXPRESSION and ALIAS, so the dictionary must contain
        /// all of them or the indexer throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, object> _data = new Dictionary<string, object>();

        public Dictionary<string, object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }
        /// <summary>
        /// Postcodes are edited as free text, one per line. Query joins them with CRLF and Save
        /// sends the text unchanged as the postcode field.
        /// </summary>
        string _postcode;
        public string Postcode
        {
            get { return _postcode; }
            set { _postcode = value; RaisePropertyChanged("Postcode"); }
        }
        public DestinationEditViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            QueryCommand = new DelegateCommand(Query);
            // Runs while Id is still null, so this first load uses a null parameter.
            Query();
        }

        public void Save(Window win)
        {
            // The anonymous object's property names become the JSON field names, for example
            // phone_expression and postcode.
            var paras = new
            {
                id = Converter.Convert<int?>(Data["ID"]),
                code = Converter.Convert<string>(Data["CODE"]),
                name = Converter.Convert<string>(Data["NAME"]),
                expression = Converter.Convert<string>(Data["POSTCODE_EXPRESSION"]),
                phone_expression = Converter.Convert<string>(Data["PHONE_EXPRESSION"]),
                alias = Converter.Convert<string>(Data["ALIAS"]),
                postcode = this.Postcode
            };
            // When DataCheck reports the name empty, the save stops here and nothing is posted.
            if (DataCheck.IsNullOrEmpty(paras.name, "Lang.Name")) { return; }
            var json = JsonConvert.SerializeObject(paras);
            // The ID taken from Data, not the Id property, picks the endpoint: null posts to
            // /des/add, any value posts to /des/update. Both requests pass 300000 as the timeout
            // argument.
            if (!paras.id.HasValue)
            {
                var result = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/des/add", json, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on a window opened with ShowDialog closes it and makes
                    // ShowDialog return true, which the caller checks before refreshing.
                    win.DialogResult = true;
                    return;
                }
                else
                {
                    // On failure the dialog stays open so the user can correct the input and
                    // retry. The server message is passed through EH.Parse before it is shown.
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                    return;
                }
            }
            else
            {
                var result = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/des/update", json, 300000);
                if (result.Status == "success")
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SaveFailed") + " " + EH.Parse(result.Message));
                }
            }
        }
        public void Cancel(Window win)
        {
            // Closing with false tells the caller that nothing was saved.
            win.DialogResult = false;
        }
        public void Query()
        {
            string sql = @"
                                 select t.id,
                                       t.name,
                                       t.code,
                                       t.postcode_expression,
                                       t.phone_expression,
                                       t.memo,
                                       t.create_user,
                                       t.create_date,
                                       t.modify_user,
                                       t.modify_date,
                                       t.status,
                                       (select count(t3.postcode)
                                          from t_des_postcode t3
                                         where t3.des_id = t.id) as postcode_count,
                                       (case
                                         when t.alias is null then
                                          tmp.alias
                                         else
                                          t.alias || ' | ' || tmp.alias
                                       end) alias
                                  from t_des t
                                  left join (select t1.des_id,
                                                    listagg(t1.alias, ' | ') within group(order by des_id) as alias
                                               from t_des_alias t1
                                              inner join t_des t2
                                                 on t1.des_id = t2.id
                                              where upper(t1.alias) != upper(t2.alias)
                                              group by des_id) tmp
                                    on t.id = tmp.des_id
                                 where t.id = ? ";
            // The ? placeholder is bound to Id. The alias column combines the record's own alias
            // with other aliases from t_des_alias that differ from it case-insensitively, joined
            // by ' | '.
            Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);

            // Postcodes are fetched only when an Id is set and a row came back. Otherwise Postcode
            // keeps its previous text.
            if (Id != null && Data != null)
            {
                string sql2 = "select t.postcode from t_des_postcode t where t.des_id = ?";
                var list = DataRequest.QueryList<string>(sql2, new object[] { Id });
                // For example, rows 100000 and 200000 become "100000\r\n200000".
                Postcode = string.Join("\r\n", list);
            }
        }
    }
}
