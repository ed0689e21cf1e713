// Strongly typed access to AppResources.resx.
using System.Reflection;
using System.Resources;

namespace GallaLor.Resx
{
	public class AppResources
	{
		static readonly ResourceManager resourceManager = new ResourceManager("GallaLor.Resx.AppResources", typeof(AppResources).GetTypeInfo().Assembly);

		public static string ERRGENERICO => resourceManager.GetString("ERRGENERICO");
		public static string ERR001 => resourceManager.GetString("ERR001");
		public static string ERR002 => resourceManager.GetString("ERR002");
		public static string ERR003 => resourceManager.GetString("ERR003");
		public static string ERR004 => resourceManager.GetString("ERR004");
		public static string ERR005 => resourceManager.GetString("ERR005");
		public static string ERR006 => resourceManager.GetString("ERR006");
		public static string ERR007 => resourceManager.GetString("ERR007");
		public static string ERR008 => resourceManager.GetString("ERR008");
		public static string ERR009 => resourceManager.GetString("ERR009");
		public static string ERR010 => resourceManager.GetString("ERR010");
		public static string ERRRETE => resourceManager.GetString("ERRRETE");
		public static string DettaglioNewsNonDisponibile => resourceManager.GetString("DettaglioNewsNonDisponibile");
		public static string ConfirmMessageGoToLoginForCompileForm => resourceManager.GetString("ConfirmMessageGoToLoginForCompileForm");
	}
}
