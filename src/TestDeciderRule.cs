/*
 * Gives a true or false verdict for a function name and port under the current communication and
 * antenna settings, using a rule table. The constructor reads the embedded CSV resource once into
 * a list of RuleRow objects. Decide scans that list in file order and returns the result of the
 * first row whose filled-in fields all equal the inputs, with empty fields acting as wildcards.
 * Validate takes the settings from SysPm.rap, so the caller supplies only the function name and
 * port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DS60MUApp
{
    public class RuleManger
    {
        List<RuleRow> rules;

        public RuleManger() 
        {
            string resourceName = "DS60MUApp.Properties.Rules.csv";

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                // A missing or misnamed embedded resource fails here, at construction, rather than
                // later in Decide.
                if (stream == null)
                    throw new FileNotFoundException($"Resource '\"Rules.csv\"' not found.");
                rules = LoadRules(stream);
            }

        }

        static List<RuleRow> LoadRules(Stream csvStream) 
        {
            var ret = new List<RuleRow>();

            using (StreamReader reader = new StreamReader(csvStream, Encoding.UTF8)) // BOM付きにも対応
            {
                reader.ReadLine(); // 先頭行（ヘッダー）を読み飛ばし

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A plain comma split, so fields cannot contain commas or quotes; a row with
                    // fewer than four columns throws IndexOutOfRange. The last column is the result.
                    var columns = line.Split(',');
                    // An optional column is read only when at least one more column follows it,
                    // because the last column is always the result. A five-column row has no
                    // antenna fields, a six-column row fills only rbANTCN0, and a nine-column row
                    // fills all four. The result is true only when the last field reads TRUE in
                    // any letter case; anything else gives false.
                    ret.Add(
                            new RuleRow
                            {
                                Func = columns[0].Trim(),
                                wComMeth = columns[1].Trim(),
                                wRespMeth = columns[2].Trim(),
                                PortNum = columns[3].Trim(),
                                rbANTCN0 = columns.Length > 5 ? columns[4].Trim() : null,
                                wAnt0Mode = columns.Length > 6 ? columns[5].Trim() : null,
                                rbANTCN1 = columns.Length > 7 ? columns[6].Trim() : null,
                                wAnt1Mode = columns.Length > 8 ? columns[7].Trim() : null,
                                result = columns.Last().Trim().ToUpper() == "TRUE"
                            }
                            );
                }
            }
            return ret;
        }

        /// <summary>
        /// Settings are converted with ToString, so the CSV must spell them exactly as that
        /// conversion prints them.
        /// </summary>
        public bool Validate(string FuncName, string PortNum)
        {
            return Decide(FuncName, SysPm.rap.wComMeth.ToString(), SysPm.rap.wRespMeth.ToString(), PortNum,
                          SysPm.rap.rbANTCN0.ToString(), SysPm.rap.wAnt0Mode.ToString(), SysPm.rap.rbANTCN1.ToString(), SysPm.rap.wAnt1Mode.ToString());
        }

        public bool Decide(string Func, string wComMeth, string wRespMeth, string portNum,
                           string rbANTCN0, string wAnt0Mode,
                           string rbANTCN1, string wAnt1Mode) 
        {
            foreach( var r in rules)
            {
                bool match = true;

                // A null or empty rule field matches anything, while a filled one needs an exact,
                // case-sensitive match against the untrimmed input. For example, a rule with only
                // Func and PortNum filled matches every settings combination for that function on
                // that port.
                if (!string.IsNullOrEmpty(r.Func) && Func != r.Func)
                    match = false;
                if (!string.IsNullOrEmpty(r.wComMeth) && wComMeth != r.wComMeth)
                    match = false;
                if (!string.IsNullOrEmpty(r.wRespMeth) && wRespMeth != r.wRespMeth)
                    match = false;
                if (!string.IsNullOrEmpty(r.PortNum) && portNum != r.PortNum)
                    match = false;
                if (!string.IsNullOrEmpty(r.rbANTCN0) && rbANTCN0 != r.rbANTCN0)
                    match = false;
                if (!string.IsNullOrEmpty(r.wAnt0Mode) && wAnt0Mode != r.wAnt0Mode)
                    match = false;
                if (!string.IsNullOrEmpty(r.rbANTCN1) && rbANTCN1 != r.rbANTCN1)
                    match = false;
                if (!string.IsNullOrEmpty(r.wAnt1Mode) && wAnt1Mode != r.wAnt1Mode)
                    match = false;

                // The first matching row wins, so more specific rules must come before broader
                // ones in the CSV.
                if (match)
                {
                    return r.result;
                }
            }
            // No matching row, including an empty rule table, counts as false.
            return false;
        }
    }

    public class RuleRow
    {
        public string Func { get; set; }
        public string wComMeth { get; set; }
        public string wRespMeth { get; set; }
        public string PortNum { get; set; }
        public string rbANTCN0 { get; set; }
        public string wAnt0Mode { get; set; }
        public string rbANTCN1 { get; set; }
        public string wAnt1Mode { get; set; }

        public bool result { get; set; }
    }
}
