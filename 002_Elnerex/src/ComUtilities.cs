using Elnerex.MindManager.Interop;

namespace Elnerex
{
    public static class ComUtilities
    {
        /// <summary>
        /// Release the specified COM reference.
        /// </summary>
        /// <param name="reference">The COM reference (can be null).</param>
        /// <returns>The current reference count.</returns>
        public static int Release(object reference)
        {
            int referenceCount = 0;
            if (reference != null && reference.GetType().IsCOMObject)
            {
                referenceCount = System.Runtime.InteropServices.Marshal.ReleaseComObject(reference);

            }
            return referenceCount;
        }
    }
}
