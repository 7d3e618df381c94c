namespace DRARITIA
{
	/// <summary>
	/// Texts of the toasts shown by the case screens.
	/// </summary>
	public static class AppConstants
	{
		public const string ItemDontExistInDb = "El caso ya no existe en la base de datos.";
		public const string FormIsLocked = "La forma está bloqueada, no se puede guardar.";
		public const string CasoIsntOpen = "El caso no está abierto.";
		public const string CaseUpdated = "Caso actualizado.";
		public const string ErrorSavingData = "Error al guardar los datos.";
	}
}
