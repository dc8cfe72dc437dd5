// Imported by the program; no type of it is used.
namespace torneTec.SetupGen.MasterSetup.Core.Logging
{
}
