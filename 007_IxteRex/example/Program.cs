/*
 * Looks up the ISSWebServices method named by the first argument, converts the remaining arguments
 * to its parameter types and invokes it on a new DalmeRenServices. A trailing out parameter is not
 * read from the command line; its value is printed afterwards. Exit code 0 is success, 1 means the
 * method threw, 2 means bad usage.
 */
using System;
using System.Reflection;

namespace RalnoVia.BeyondTV
{
    // Does the BeyondTV service's part: calls the ISSWebServices method named on the command line with
    // the arguments given after it and prints the XML answer.
    class DalmeRenExample
    {
        static int Main(string[] args)
        {
            MethodInfo method = args.Length > 0 ? typeof(ISSWebServices).GetMethod(args[0]) : null;
            ParameterInfo[] parameters = method != null ? method.GetParameters() : new ParameterInfo[0];
            // For parameters (string a, int b, out string c) inputs is 2, so exactly three
            // command-line arguments are required.
            int inputs = parameters.Length > 0 && parameters[parameters.Length - 1].IsOut ? parameters.Length - 1 : parameters.Length;
            if (method == null || args.Length - 1 != inputs)
            {
                Console.Error.WriteLine("usage: DalmeRenExample.exe METHOD [ARGUMENT ...], one of:");
                foreach (MethodInfo m in typeof(ISSWebServices).GetMethods())
                {
                    string line = "  " + m.Name;
                    foreach (ParameterInfo p in m.GetParameters()) if (!p.IsOut) line += " " + p.Name;
                    Console.Error.WriteLine(line);
                }
                return 2;
            }

            // The array includes a slot for the out parameter; Invoke writes the out value back
            // into it, and that value is printed at the end.
            object[] values = new object[parameters.Length];
            for (int i = 0; i < inputs; i++)
                values[i] = Convert.ChangeType(args[i + 1], parameters[i].ParameterType);
            try
            {
                method.Invoke(new DalmeRenServices(), values);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(args[0] + " failed: " + e.InnerException.Message);
                return 1;
            }
            if (inputs < parameters.Length)
                Console.WriteLine(values[inputs]);
            return 0;
        }
    }
}
