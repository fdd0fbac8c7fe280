// Stand-in for the Operations Manager SDK: the version attributes FrmConfig.IsOpsMgrSDKInstalled checks (file version major 6).
using System.Reflection;

[assembly: AssemblyVersion("6.1.0.0")]
[assembly: AssemblyFileVersion("6.1.0.0")]
