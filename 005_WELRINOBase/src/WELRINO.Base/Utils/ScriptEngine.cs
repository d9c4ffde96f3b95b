/*
 * Wraps one JScript VsaEngine. Parse evaluates script text into that engine and returns a
 * ParsedScript that calls functions in the same engine, so repeated parses add up their
 * definitions and share them until Dispose closes the engine.
 */
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace WELRINO.Base.Utils
{
    /// <summary>
    /// 脚本引擎: 运行价格表运算式 (JScript, 由 .NET Framework 的 JScript 引擎执行)
    /// </summary>
    public class ScriptEngine : IDisposable
    {
        private readonly VsaEngine _engine;

        public ScriptEngine(string language)
        {
            // Any language other than "jscript", in any letter case, is rejected before an engine
            // is created.
            if (!"jscript".Equals(language, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(language);
            _engine = VsaEngine.CreateEngine();
        }

        /// <summary>
        /// 载入脚本 (函数定义等)
        /// </summary>
        public ParsedScript Parse(string text)
        {
            Eval.JScriptEvaluate(text, _engine);
            return new ParsedScript(_engine);
        }

        public void Dispose()
        {
            _engine.Close();
        }

        /// <summary>
        /// 已载入的脚本
        /// </summary>
        public class ParsedScript
        {
            private readonly VsaEngine _engine;

            internal ParsedScript(VsaEngine engine)
            {
                _engine = engine;
            }

            /// <summary>
            /// 调用脚本中的函数, 参数以 JSON 字面量传入
            /// </summary>
            public object CallMethod(string methodName, params object[] arguments)
            {
                // Each argument becomes a JSON literal, so CallMethod("f", 2, "a") evaluates
                // f(2,"a").
                var args = string.Join(",", arguments.Select(a => JsonConvert.SerializeObject(a)));
                return Eval.JScriptEvaluate(methodName + "(" + args + ")", _engine);
            }
        }
    }
}
