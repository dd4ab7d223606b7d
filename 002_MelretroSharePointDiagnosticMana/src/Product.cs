namespace Melretro.SharePoint.DiagnosticManager.CollectionService
{
    /// <summary>The product's name, as the service host shows and installs it.</summary>
    public static class Product
    {
        public const string ProductName = CoreServices.CoreGlobals.ProductName;
    }
}
