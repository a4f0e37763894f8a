// Stands in for the Teigha .NET SDK (Teigha.Runtime).
namespace Teigha.Runtime
{
    /// <summary>Keeps the SDK alive; the stand-in has nothing to start or stop.</summary>
    public class Services : IDisposable
    {
        public void Dispose() { }
    }

    public class RXClass
    {
        internal RXClass(string dxfName) { DxfName = dxfName; }

        /// <summary>The object's DXF type, its group 0 value as the file writes it.</summary>
        public string DxfName { get; }
    }
}
