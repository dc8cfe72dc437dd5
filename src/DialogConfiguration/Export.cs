// Imported by Pages/Release.xaml.cs; nothing in it is used.
namespace torneTec.SetupGen.MasterSetup.DialogConfiguration.Export
{
}
