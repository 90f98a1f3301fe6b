// Stand-in for the evaluation host (not part of this project): finds the function blocks in the assemblies
// beside it and describes their pins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace FunctionBlockHost
{
    public class Pin
    {
        public MemberInfo Member;
        public InputPinAttribute Input;
        public OutputPinAttribute Output;

        public string Name { get { return Member.Name; } }

        public Type Type
        {
            get { return Member is FieldInfo ? ((FieldInfo)Member).FieldType : ((PropertyInfo)Member).PropertyType; }
        }

        public object Get(object block)
        {
            return Member is FieldInfo ? ((FieldInfo)Member).GetValue(block) : ((PropertyInfo)Member).GetValue(block, null);
        }

        public void Set(object block, object value)
        {
            if (Member is FieldInfo) ((FieldInfo)Member).SetValue(block, value);
            else ((PropertyInfo)Member).SetValue(block, value, null);
        }
    }

    public static class BlockCatalog
    {
        private static List<Type> _Blocks;

        // Every class, public or not, that carries [FunctionBlock], from every *.dll beside the host.
        public static List<Type> Blocks
        {
            get
            {
                if (_Blocks == null)
                {
                    _Blocks = new List<Type>();
                    string folder = Path.GetDirectoryName(new Uri(typeof(BlockCatalog).Assembly.CodeBase).LocalPath);
                    foreach (string file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        Type[] types;
                        try
                        {
                            types = Assembly.LoadFrom(file).GetTypes();
                        }
                        catch (ReflectionTypeLoadException ex)
                        {
                            types = ex.Types.Where(t => t != null).ToArray();
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        _Blocks.AddRange(types.Where(t => t.IsClass && GetAttribute(t) != null));
                    }
                }
                return _Blocks;
            }
        }

        public static FunctionBlockAttribute GetAttribute(Type type)
        {
            return (FunctionBlockAttribute)Attribute.GetCustomAttribute(type, typeof(FunctionBlockAttribute));
        }

        public static string NameOf(Type type)
        {
            return GetAttribute(type).Name ?? type.Name;
        }

        public static Type Find(string name)
        {
            return Blocks.FirstOrDefault(t => NameOf(t) == name)
                ?? Blocks.FirstOrDefault(t => t.Name == name || t.FullName == name);
        }

        public static List<Pin> Pins(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var pins = new List<Pin>();
            foreach (MemberInfo m in type.GetFields(flags).Cast<MemberInfo>().Concat(type.GetProperties(flags)))
            {
                var pin = new Pin
                {
                    Member = m,
                    Input = (InputPinAttribute)Attribute.GetCustomAttribute(m, typeof(InputPinAttribute)),
                    Output = (OutputPinAttribute)Attribute.GetCustomAttribute(m, typeof(OutputPinAttribute))
                };
                if (pin.Input != null || pin.Output != null) pins.Add(pin);
            }
            return pins;
        }

        public static IEnumerable<string> List()
        {
            foreach (Type type in Blocks)
            {
                yield return "block " + NameOf(type) + " " + type.FullName;
                foreach (Pin pin in Pins(type))
                {
                    if (pin.Input != null)
                        yield return string.Format("  in {0} {1} {2} {3}", pin.Name, pin.Type.Name, pin.Input.InputType, pin.Input.TagUsage);
                    else
                        yield return string.Format("  out {0} {1} {2} {3}", pin.Name, pin.Type.Name, pin.Output.OutputType, pin.Output.ScadaType);
                }
            }
        }
    }
}
