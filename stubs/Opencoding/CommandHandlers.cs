// Stand-in for the Opencoding console add-on (CommandHandlerSystem): a registry of static command methods and a
// runner that executes a typed line "Name arg1 arg2…", converting each argument to the parameter's type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Opencoding.CommandHandlerSystem
{
    /// <summary>
    /// Commands are keyed case-insensitively by the attribute's Name, or by the method name when
    /// Name is null, and a later registration of the same name replaces the earlier one. Optional
    /// arguments left off take their defaults, and an exception thrown by the command is logged
    /// while Execute still returns true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public static class CommandHandlers
    {
        static readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterCommandHandlers(Type type)
        {
            foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attribute = m.GetCustomAttribute<CommandHandlerAttribute>();
                if (attribute != null) handlers[attribute.Name ?? m.Name] = m;
            }
        }

        /// <summary>Runs a typed command line; returns false (and says why) when it can't be run.</summary>
        public static bool Execute(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return false;
            if (!handlers.TryGetValue(words[0], out MethodInfo m))
            {
                Console.WriteLine("Unknown command: " + words[0]);
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            string[] args = words.Skip(1).ToArray();
            if (args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional))
            {
                Console.WriteLine(string.Format("Command {0} takes {1}: {2}", m.GetCustomAttribute<CommandHandlerAttribute>().Name,
                    ps.Length == 0 ? "no arguments" : ps.Length + " argument(s)", string.Join(" ", ps.Select(p => "<" + p.Name + ">"))));
                return false;
            }
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i >= args.Length) { values[i] = ps[i].DefaultValue; continue; }
                try
                {
                    Type t = ps[i].ParameterType;
                    values[i] = t.IsEnum ? Enum.Parse(t, args[i], true) : Convert.ChangeType(args[i], t, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
                {
                    Console.WriteLine(string.Format("Argument '{0}' is not a valid {1}", args[i], ps[i].ParameterType.Name));
                    return false;
                }
            }
            try { m.Invoke(null, values); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
            return true;
        }
    }
}
