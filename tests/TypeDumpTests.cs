/*
 * Builds two small assemblies with PersistedAssemblyBuilder in an interop folder, runs the
 * TypeDump program's Main on the root folder and captures what it prints to the console. The
 * asserts fix the output format: a TYPE line per type, then indented P lines for properties and M
 * lines for methods. Enum literals come as a comma-joined list, and NEST lines name a nested enum
 * with its literals.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Midenor.Tests
{
	public class TypeDumpTests
	{
		// Writes an assembly with the given types to a file, as the game's interop folder holds them.
		private static void Save(string path, string name, Action<ModuleBuilder> build)
		{
			// typeof(object).Assembly is the core library that the saved assembly's references
			// point to.
			var assembly = new PersistedAssemblyBuilder(new AssemblyName(name), typeof(object).Assembly);
			build(assembly.DefineDynamicModule(name));
			assembly.Save(path);
		}

		[Fact]
		public void Prints_the_wanted_types_and_the_image_members_of_the_folder_given()
		{
			var root = Path.Combine(Path.GetTempPath(), "typedump-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "interop"));
			Directory.CreateDirectory(Path.Combine(root, "core"));
			Save(Path.Combine(root, "interop", "MidenorAssembly.dll"), "MidenorAssembly", module =>
			{
				var helper = module.DefineType("EnemyBlockHelper", TypeAttributes.Public);
				// The getter is marked SpecialName like a compiler-made accessor. The expected
				// text lists Block right after Blocks, so accessors are not printed as methods.
				var get = helper.DefineMethod("get_Blocks", MethodAttributes.Public | MethodAttributes.SpecialName, typeof(int), Type.EmptyTypes);
				get.GetILGenerator().Emit(OpCodes.Ldc_I4_0); get.GetILGenerator().Emit(OpCodes.Ret);
				helper.DefineProperty("Blocks", PropertyAttributes.None, typeof(int), null).SetGetMethod(get);
				var block = helper.DefineMethod("Block", MethodAttributes.Public, typeof(void), Type.EmptyTypes);
				block.GetILGenerator().Emit(OpCodes.Ret);
				helper.CreateType();
				var kind = module.DefineEnum("NotDamageable", TypeAttributes.Public, typeof(int));
				kind.DefineLiteral("Wall", 0); kind.DefineLiteral("Door", 1);
				kind.CreateType();
				module.DefineType("IDamageable", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
			});
			Save(Path.Combine(root, "interop", "UnityEngine.UI.dll"), "UnityEngine.UI", module =>
			{
				var image = module.DefineType("UnityEngine.UI.Image", TypeAttributes.Public);
				var get = image.DefineMethod("get_fillAmount", MethodAttributes.Public | MethodAttributes.SpecialName, typeof(float), Type.EmptyTypes);
				get.GetILGenerator().Emit(OpCodes.Ldc_R4, 0f); get.GetILGenerator().Emit(OpCodes.Ret);
				image.DefineProperty("fillAmount", PropertyAttributes.None, typeof(float), null).SetGetMethod(get);
				// The nested enum is built by hand: an Enum base, the value__ instance field, and
				// a static literal field of the enum's own type with constant 4.
				var fill = image.DefineNestedType("FillMethod", TypeAttributes.NestedPublic | TypeAttributes.Sealed, typeof(Enum));
				fill.DefineField("value__", typeof(int), FieldAttributes.Public | FieldAttributes.SpecialName | FieldAttributes.RTSpecialName);
				var radial = fill.DefineField("Radial360", fill, FieldAttributes.Public | FieldAttributes.Static | FieldAttributes.Literal);
				radial.SetConstant(4);
				image.CreateType(); fill.CreateType();
			});

			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			// Main is static and non-public, hence these binding flags. The finally block puts
			// Console.Out back even if Main throws.
			try { Assembly.Load("TypeDump").GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { root } }); }
			finally { Console.SetOut(console); }

			var text = output.ToString();
			// Stripping \r makes the multi-line matches hold for either newline style.
			Assert.Contains("TYPE EnemyBlockHelper\n  P Int32 Blocks\n  M Void Block", text.Replace("\r", ""));
			Assert.Contains("TYPE NotDamageable\n  Wall, Door", text.Replace("\r", ""));
			Assert.Contains("TYPE IDamageable", text);
			Assert.Contains("TYPE UnityEngine.UI.Image\n  P Single fillAmount\n  NEST FillMethod Radial360", text.Replace("\r", ""));
		}
	}
}
