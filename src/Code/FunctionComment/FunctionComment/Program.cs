using System;
using System.IO;
using System.Text;

namespace FunctionComment
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args == null || args.Length < 2)
            {
                Console.WriteLine("参数错误, 参数1为!E, 参数2为~E");
                return;
            }
            string aFile = args[0];
            //当前编辑的文档不支持创建新文件
            if (!File.Exists(aFile))
            {
                Console.WriteLine("未能获取到文件路径, 不支持新建未保存的文件...");
                return;
            }
            string templateFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "function.c");
            if (!File.Exists(templateFile))
            {
                Console.WriteLine(string.Format("模板文件[{0}]未找到...", templateFile));
                return;
            }
            string templateStr = File.ReadAllText(templateFile, FileEncodeUtil.GetType(templateFile));


            Encoding aEncoding = FileEncodeUtil.GetType(aFile);
            string str = File.ReadAllText(aFile, aEncoding);
            // Throws if args[1] is not an integer.
            int skipCount = Convert.ToInt32(args[1]);
            StringBuilder strb = new StringBuilder();
            using (StringReader reader = new StringReader(str))
            {
                // Copies the first args[1] lines unchanged; past the end of the file each pass
                // appends an empty line.
                while (skipCount-- > 0)
                {
                    strb.AppendLine(reader.ReadLine());
                }
                string aLineStr = reader.ReadLine();
                while (aLineStr != null && aLineStr.Trim() == string.Empty)
                {
                    strb.AppendLine();
                    aLineStr = reader.ReadLine();
                }
                if (aLineStr != null)
                {
                    //函数头跨多行时, 读到')'为止
                    while (aLineStr.IndexOf(')') < 0 && reader.Peek() >= 0)
                    {
                        aLineStr += Environment.NewLine + reader.ReadLine();
                    }
                    // The filled template goes above the function header; the header lines
                    // themselves are written by the loop below.
                    strb.AppendLine(TemplateDeal(templateStr, GetFunctionName(aLineStr), GetParameters(aLineStr)));
                    while (aLineStr != null)
                    {
                        strb.AppendLine(aLineStr);
                        aLineStr = reader.ReadLine();
                    }
                }
            }
            // Writes back in the detected encoding, so the file keeps its encoding.
            File.WriteAllText(aFile, strb.ToString(), aEncoding);
        }

        private static string GetFunctionName(string aStr)
        {
            // A header without '(' makes Substring throw here.
            string blockStr = aStr.Substring(0, aStr.IndexOf('(')).Trim();
            blockStr = blockStr.Replace('\t', ' ').Replace('\n', ' ');
            return blockStr.Substring(blockStr.LastIndexOf(' ') + 1);
        }

        private static string GetParameters(string aStr)
        {
            string blockStr = aStr.Substring(aStr.LastIndexOf('(') + 1);
            blockStr = blockStr.Substring(0, blockStr.IndexOf(')')).Trim();
            string[] parameters = blockStr.Split(',');
            StringBuilder strb = new StringBuilder();
            foreach (var item in parameters)
            {
                blockStr = item.Trim().Replace('\t', ' ');
                // Keeps the last space-separated token and strips leading '*', so "const char
                // *name" gives "name".
                blockStr = blockStr.Substring(blockStr.LastIndexOf(' ') + 1);
                blockStr = blockStr.TrimStart('*');
                //排除参数<void>的情况
                if (blockStr.Equals("void", StringComparison.CurrentCultureIgnoreCase))
                    continue;
                if (strb.Length > 0)
                {
                    // Each parameter after the first is prefixed so it lines up under the first
                    // one in the template.
                    strb.Append("**\t\t\t ");
                }
                strb.AppendLine(string.Format("{0}: [输入/出] ", blockStr));
            }
            if (strb.Length < 1)
            {
                strb.AppendLine("None");
            }
            // The trailing line break is dropped so the template decides what follows; "(void)"
            // yields "None".
            return strb.ToString().TrimEnd("\r\n".ToCharArray());
        }

        private static string TemplateDeal(string aTemplate, string aFuncName, string aParams)
        {
            aTemplate = aTemplate.Replace("{FunctionName}", aFuncName);
            aTemplate = aTemplate.Replace("{Parameters}", aParams);
            aTemplate = aTemplate.Replace("{Date}", DateTime.Now.ToString("yyyy-MM-dd"));
            return aTemplate;
        }
    }
}
