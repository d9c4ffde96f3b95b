using Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Frame
{
    /// <summary>
    /// 登录: posts /user/login and answers the user's properties, or throws with the reason.
    /// </summary>
    public class Login
    {
        private readonly DataClient client;

        public Login(string url)
        {
            client = new DataClient { URL = url };
        }

        /// <summary>
        /// Account, Password (the hash), Name and Permission of the user.
        /// </summary>
        public Dictionary<string, string> Run(string account, string password)
        {
            if (string.IsNullOrWhiteSpace(account))
                throw new ArgumentException("Please enter the account.");
            string hash = MD5Encrypt(password ?? "");
            var result = client.Post<Dictionary<string, object>>("/user/login", JsonConvert.SerializeObject(new { account, password = hash }));
            if (result.Status != "success")
                throw new ArgumentException(result.Message ?? "Login failed.");
            return new Dictionary<string, string>
            {
                ["Account"] = account,
                ["Password"] = hash,
                ["Name"] = Convert.ToString(result.Data["name"]),
                ["Permission"] = Convert.ToString(result.Data["permission"]),
            };
        }

        /// <summary>
        /// Lower-case hex MD5 of the password's gb2312 bytes.
        /// </summary>
        public static string MD5Encrypt(string password)
        {
            using (var md5 = MD5.Create())
            {
                var text = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(password)))
                    text.Append(b.ToString("x2"));
                return text.ToString();
            }
        }
    }
}
