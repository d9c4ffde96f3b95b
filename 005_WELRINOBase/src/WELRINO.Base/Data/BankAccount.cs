/*
 * Supplies eleven bank-account entries. Unlike the other lists, both Value and Name are read
 * through Language.Get, from the keys Lang.BankAccount.N and Lang.BankAccountName.N for N from 1
 * to 11. The value a selection carries therefore comes from the language resources rather than
 * from code. When Optional is set, a Name-only entry is placed first.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 银行账户
    /// </summary>
    public class BankAccount : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Each line uses the same number N in both of its keys. Adding an account needs both
            // keys to exist and one more line here.
            var source = new StringEntry[] {
                new StringEntry{ Value = Language.Get("Lang.BankAccount.1"),Name=Language.Get("Lang.BankAccountName.1") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.2"),Name = Language.Get("Lang.BankAccountName.2") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.3"),Name=Language.Get("Lang.BankAccountName.3") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.4"),Name = Language.Get("Lang.BankAccountName.4") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.5"),Name=Language.Get("Lang.BankAccountName.5") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.6"),Name = Language.Get("Lang.BankAccountName.6") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.7"),Name=Language.Get("Lang.BankAccountName.7") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.8"),Name = Language.Get("Lang.BankAccountName.8") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.9"),Name=Language.Get("Lang.BankAccountName.9") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.10"),Name = Language.Get("Lang.BankAccountName.10") },
                new StringEntry{ Value = Language.Get("Lang.BankAccount.11"),Name=Language.Get("Lang.BankAccountName.11") }
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
