/*
 * Prints a text outline of selected types from a game's interop assemblies, reading them as
 * metadata only so none of their code runs. Main builds one MetadataLoadContext whose resolver
 * sees the interop, core and runtime folders, then lists members of three named types. It then
 * passes the same context to DumpType for the Image type. The context is disposed in the finally
 * block, so every DumpType call must happen inside Main's try.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

class Program
{
    struct DumpContext { public MetadataLoadContext mlc; public string interop; }
    static void Main(string[] args)
    {
        var context = new DumpContext();
        // The game's BepInEx folder is given on the command line.
        context.interop = Path.Combine(args[0], "interop");
        string core = Path.Combine(args[0], "core");
        // Runtime assemblies are added so core types such as System.Object can be resolved by the
        // load context.
        string netDir = RuntimeEnvironment.GetRuntimeDirectory();
        var refs = new List<string>();
        refs.AddRange(Directory.GetFiles(context.interop, "*.dll"));
        refs.AddRange(Directory.GetFiles(core, "*.dll"));
        refs.AddRange(Directory.GetFiles(netDir, "*.dll"));
        context.mlc = new MetadataLoadContext(new PathAssemblyResolver(refs));
        try
        {
            var asm = context.mlc.LoadFromAssemblyPath(Path.Combine(context.interop, "MidenorAssembly.dll"));
            foreach (var t in asm.GetTypes())
            {
                // Types are matched by simple Name, so same-named types in different namespaces
                // would all be printed.
                string[] want = { "EnemyBlockHelper", "NotDamageable", "IDamageable" };
                if (!want.Contains(t.Name)) continue;
                Console.WriteLine("TYPE " + t.Name);
                // Enums print only their member names and skip the property and method lists.
                if (t.IsEnum) { Console.WriteLine("  " + string.Join(", ", t.GetEnumNames())); continue; }
                foreach (var p in t.GetProperties(BindingFlags.Public|BindingFlags.Instance|BindingFlags.DeclaredOnly))
                    Console.WriteLine("  P " + p.PropertyType.Name + " " + p.Name);
                // The IsSpecialName check drops property accessors and operators, so they do not
                // repeat the P lines.
                foreach (var m in t.GetMethods(BindingFlags.Public|BindingFlags.Instance|BindingFlags.DeclaredOnly))
                    if (!m.IsSpecialName) Console.WriteLine("  M " + m.ReturnType.Name + " " + m.Name);
            }
            DumpType("UnityEngine.UI.dll", "Image", ref context);
        } finally { context.mlc?.Dispose(); }
    }

    static void DumpType(string file, string typeName, ref DumpContext context)
    {
        var asm = context.mlc.LoadFromAssemblyPath(Path.Combine(context.interop, file));
        foreach (var t in asm.GetTypes())
        {
            if (t.Name != typeName) continue;
            Console.WriteLine("TYPE " + t.FullName);
            // Unity component types like Image: inspect UI members we may need (fill/sprite/color)
            foreach (var p in t.GetProperties())
            {
                // GetProperties also returns inherited public properties, so this keeps only those
                // declared on the type itself.
                if (p.DeclaringType != t) continue;
                string n = p.Name;
                // Fill and sprite match anywhere in the name in either capital form, while the
                // rest must match exactly. For example, fillAmount and overrideSprite pass but
                // Color does not.
                if (n.Contains("fill") || n.Contains("Fill") || n.Contains("sprite") || n.Contains("Sprite") || n=="color" || n=="type" || n=="material" || n=="font" || n=="text" || n=="fontSize" || n=="alignment" || n=="raycastTarget" || n=="fontSharedMaterial")
                    Console.WriteLine("  P " + p.PropertyType.Name + " " + n);
            }
            // Nested enums show their comma-joined names; other nested types print their name and
            // a trailing space.
            foreach (var nested in t.GetNestedTypes())
                Console.WriteLine("  NEST " + nested.Name + " " + (nested.IsEnum? EnumNames(nested) : ""));
        }
    }

    internal static string EnumNames(Type t)
    {
        return string.Join(",", t.GetEnumNames());
    }
}
