/*
 * Evaluates arithmetic text by rewriting it into a C# expression, compiling that expression at run
 * time and invoking it, and separately formats seconds or digit strings as hh:mm:ss.
 * FromEvalExpression drives the pipeline. ParseExpressionParts normalizes separators and folds
 * each percent clause into a number, recursing until none is left, and then ParseDecimalNumbers
 * marks decimal literals with M. IsArithmeticExpression gates the text before EvalExpression
 * compiles it with the CodeDom C# provider. Failures during compilation or execution end as a null
 * result, while a percent clause whose operands are not numbers makes Convert.ToDecimal throw.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Lanvinex.Extensions {
    public static class ObjectExtensions {
        /// <summary>
        /// Appends M to each space-separated token that contains a dot and is a number once its
        /// dots are removed, which makes it a C# decimal literal; for example '1.5 * 2' becomes
        /// '1.5M * 2'. Text without a dot comes back untouched, and rebuilt text joins its tokens
        /// with single spaces.
        /// </summary>
        private static string ParseDecimalNumbers(string exp) {
            if (exp.Contains(".")) {
                string[] parts = exp.Split(' ');

                string result = string.Empty;

                for (int i = 0; i < parts.Length; i++) {
                    result += (string.IsNullOrEmpty(result) ? string.Empty : " ") + parts[i];
                    result += parts[i].Contains(".") && StringExtensions.IsNumber(parts[i].Replace(".", string.Empty)) ? "M" : string.Empty;
                }

                exp = result;
            }

            return exp;
        }

        /// <summary>
        /// Folds each 'n1 op n2 %' clause into its value. With tokens 200, +, 10, % the result is
        /// 200/100*10 + 200 = 220; '*' gives n1*n2/100, '-' gives n1 minus that share, and any
        /// other operator gives 0. After each replacement it recurses on the new text, so clauses
        /// are resolved from the left until none remains.
        /// </summary>
        private static string ParseExpressionParts(string exp) {
            // Spacing out '%' and '-' lets the split below see them as separate tokens, and commas
            // become dots so '1,5' reads as 1.5.
            exp = exp.Replace("%", " %");
            exp = exp.Replace("-", "- ");

            exp = exp.Replace(',', '.');
            exp = exp.Replace(" . ", ".");
            exp = exp.ToSingleSpaces();

            string[] parts = exp.ToSingleSpaces().Split(' ');

            for (int i = 0; i < parts.Length; i++) {
                // A '%' needs three tokens before it; a '%' with fewer is left in place and later
                // meets the character check unchanged.
                if (parts[i].Equals("%") && i >= 3) {
                    decimal n1 = Convert.ToDecimal(parts[i - 3], CultureInfo.InvariantCulture);
                    string op = parts[i - 2];
                    decimal n2 = Convert.ToDecimal(parts[i - 1], CultureInfo.InvariantCulture);
                    decimal result = 0;

                    if (op.Equals("*")) {
                        result = (n1 / 100) * n2;

                    } else if (op.Equals("+")) {
                        result = ((n1 / 100) * n2) + n1;

                    } else if (op.Equals("-")) {
                        result = n1 - ((n1 / 100) * n2);
                    }

                    // The text being replaced must match the single-space form the tokens were
                    // split from. result.ToString follows the current culture, and any comma it
                    // produces is turned back into a dot on the next pass.
                    exp = exp.Replace(parts[i - 3] + " " + op + " " + parts[i - 1] + " %", result.ToString());

                    return ParseExpressionParts(exp);
                }
            }

            return ParseDecimalNumbers(exp);
        }

        /// <summary>
        /// Only digits, whitespace, the operators + - * / %, parentheses, dots and the M suffix
        /// pass; null or empty text fails.
        /// </summary>
        private static bool IsArithmeticExpression(string exp) {
            return !string.IsNullOrEmpty(exp)
                && exp.All(c => (c >= '0' && c <= '9') || char.IsWhiteSpace(c) || "+-*/%().Mm".IndexOf(c) >= 0);
        }


        /// <summary>
        /// Retorna o calculo do 'codeExpression'
        /// </summary>
        /// <param name="codeExpression">Expressão válida para o cálculo</param>
        public static object FromEvalExpression(string codeExpression) {
            bool compiled;
            string compilerMessage;
            object result;

            // Returns null when the rewritten text fails the character check, when compilation
            // reports errors or when running the code throws; the compiler flag and message are
            // discarded.
            string expression = ParseExpressionParts(codeExpression);

            if (!IsArithmeticExpression(expression))
                return null;

            ObjectExtensions.EvalExpression(expression, out compiled, out compilerMessage, out result);

            return result;
        }


        /// <summary>
        /// Wraps the expression as 'return expr;' in a generated class, compiles it in memory
        /// against System.dll and invokes the method by reflection. The result therefore keeps C#
        /// typing: '7 / 2' returns the int 3, while '7.0M / 2' returns the decimal 3.5.
        /// </summary>
        public static void EvalExpression(string codeExpression, out bool compiled, out string compilerMessage, out object result) {
            try {
                System.CodeDom.Compiler.CodeDomProvider provider = System.CodeDom.Compiler.CodeDomProvider.CreateProvider("C#");
                System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters();

                parameters.ReferencedAssemblies.Add("System.dll");
                parameters.CompilerOptions = "/t:library";
                parameters.GenerateInMemory = true;

                System.Text.StringBuilder sourceCode = new StringBuilder("");

                sourceCode.Append("using System;");
                sourceCode.Append(Environment.NewLine);
                sourceCode.Append("namespace CodeEvaler{ public class CodeEvaler{ public object EvalCode() { return " + codeExpression + "; }}}");

                System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(parameters, sourceCode.ToString());

                // Only the first compiler error is reported.
                if (results.Errors.Count > 0) {
                    compiled = false;
                    compilerMessage = "Error: " + results.Errors[0].ErrorText;
                    result = null;
                    return;
                }

                compiled = true;
                compilerMessage = string.Empty;

                object o = results.CompiledAssembly.CreateInstance("CodeEvaler.CodeEvaler");
                System.Reflection.MethodInfo mi = o.GetType().GetMethod("EvalCode");

                result = mi.Invoke(o, null);


            } catch (Exception ex) {
                // Exceptions raised while compiling, creating or invoking the generated code land
                // here, with compiled left true and the full exception text in compilerMessage.
                compilerMessage = ex.ToString();
                compiled = true;
                result = null;
            }
        }

        /// <summary>
        /// An int is read as seconds and shown as its hour, minute and second components, so 3661
        /// gives '01:01:01', while 90000 (25 hours) gives '01:00:00' because days are dropped. A
        /// string supplies hours from its first two characters and minutes from the next two, and
        /// seconds come from characters five and six only when it is exactly six long, so '0930'
        /// gives '09:30:00'.
        /// </summary>
        public static string ToTime(this object obj) {
            if (obj == null)
                return string.Empty;

            // Any other type, such as long or DateTime, throws here, outside the try, so the
            // caller receives the exception.
            if ((typeof(string) != obj.GetType()) && (typeof(int) != obj.GetType())) {
                throw new Exception("Erro: 'obj' deve ser do tipo 'int' ou 'string'.");
            }

            try {
                string value = string.Empty;

                if (typeof(int) == obj.GetType()) {
                    TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(obj));
                    value = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);

                } else {
                    string v = obj.ToString();
                    value = String.Format("{0}:{1}:{2}", v.Substring(0, 2), v.Substring(2, 2), (v.Length == 6 ? v.Substring(4, 2) : "00"));
                }

                // The built text is returned only if IsDateTime accepts it with the HH:mm:ss
                // pattern and the pt-BR culture. Strings shorter than four characters fail in
                // Substring and also give an empty result.
                return value.IsDateTime(@"HH:mm:ss", "pt-BR") ? value : string.Empty;

            } catch (Exception ex) {
                return string.Empty;
            }
        }
    }
}
