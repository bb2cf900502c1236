using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Tools.Context;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The start's modules create the phase bar and the menu bar, and the menu bar lists the commands the loaded
    /// modules register for the bottom bar: each command's category overlaps the categories the menu bar's view model
    /// asks the command manager for. Read from the modules' code, since commands and views carry WPF types.
    /// </summary>
    public class StartBarsTests
    {
        [Fact]
        public void StartModules_CreateBothBars_AndTheMenuBarListsTheirBottomBarCommands()
        {
            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(StartModulesTests.ProgramFolder);
            var modules = StartModulesTests.ClientModules();
            var moduleTypes = new HashSet<string>(modules.Select(m => m.ModuleType.FullName));
            var methods = modules.Select(m => m.ModuleType.Assembly.Location).Distinct()
                .SelectMany(file => AssemblyDefinition.ReadAssembly(file, new ReaderParameters { AssemblyResolver = resolver }).MainModule.GetTypes())
                .SelectMany(t => t.Methods).Where(m => m.HasBody).ToList();
            var moduleCalls = methods.Where(m => moduleTypes.Contains(m.DeclaringType.FullName)).SelectMany(m => m.Body.Instructions)
                .Select(i => i.Operand).OfType<GenericInstanceMethod>().ToList();

            var created = moduleCalls.Where(c => c.Name == "CreateLayoutableView").Select(c => c.GenericArguments[0].Name).ToList();
            Assert.Contains("IPhaseBarView", created);
            Assert.Contains("IMenuBarView", created);

            // The command key before each category a command is created with, and the categories the menu bar lists.
            var commands = methods.SelectMany(m => m.Body.Instructions).Where(i => IsCategory(i) && i.Previous.OpCode == OpCodes.Ldstr)
                .GroupBy(i => (string)i.Previous.Operand).ToDictionary(g => g.Key, g => Category(g.First()));
            var menuBar = moduleCalls.Single(c => c.Name == "Register" && c.GenericArguments[0].Name == "IMenuBarViewModel").GenericArguments[1].Resolve();
            var listed = menuBar.Methods.Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).Where(IsCategory)
                .Aggregate(ContextCategory.None, (all, i) => all | Category(i));

            var keys = new[] { "ExportModule_GoToOutputPhaseCommand", "SettingsExplorer", "ToolsArea", "HelpChoice", "Sidexis3GWindowModeToggle", "Sidexis3GCloseApp" };
            Assert.All(keys, key => Assert.True(commands[key].Overlaps(listed), key + " (" + commands[key] + ") is not in " + listed));
        }

        private static bool IsCategory(Instruction instruction)
        {
            return instruction.OpCode == OpCodes.Ldsfld && ((FieldReference)instruction.Operand).DeclaringType.Name == nameof(ContextCategory);
        }

        private static ContextCategory Category(Instruction instruction)
        {
            return (ContextCategory)typeof(ContextCategory).GetField(((FieldReference)instruction.Operand).Name).GetValue(null);
        }
    }
}
