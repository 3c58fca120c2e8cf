using System;
using Bases = DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using System.ComponentModel;
using Microsoft.Win32;

namespace DRAVEVIO.Robotics
{
    #region BlockUrl

    /// <summary>
    /// Extension of URL to hold room for intersecting blocks.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class BlockUrl : Url
    {
        /// <summary>
        /// Passes 3 and true to the Url base constructor.
        /// </summary>
        private BlockUrl(string url)
            : base(url, 3, true)
        {
        }

        /// <summary>
        /// Create a new BlockUrl.
        /// </summary>
        /// <param name="url">a normal Url.</param>
        public static BlockUrl Create(string url)
        {
            return new BlockUrl(url);
        }

        /// <summary>
        /// Create a new Url by appending a block Url at an intersection in a root Url.
        /// </summary>
        /// <param name="root">The root Url.</param>
        /// <param name="block">The block Url.</param>
        /// <param name="intersectionIndex">The intersection in the root Url.</param>
        /// <returns>A new Url that consists of root + block - intersection.</returns>
        /// <remarks>See rapi_appendBlockPath.</remarks>
        public static Url AppendBlock(Url root, Url block, int intersectionIndex)
        {
            if (root == null || block == null)
                throw new ArgumentNullException();
            // The index must lie inside block. An index equal to block.Length - 1 is still allowed
            // and appends nothing from block.
            if (intersectionIndex < 0 || intersectionIndex >= block.Length)
                throw new IndexOutOfRangeException();

            int from = intersectionIndex + 1;
            int maxLength = root.Length + block.Length - from;

            Url nUrl = Url.CreateEmpty(maxLength);
            Array.Copy(root.GetInternalParts(), 0, nUrl.GetInternalParts(), 0, root.Length);
            int remlength = block.Length - from;
            Array.Copy(block.GetInternalParts(), from, nUrl.GetInternalParts(), root.Length, remlength);
            // Sets the insert point to the end, so later appends go after the copied parts.
            nUrl.InternalInsertAt = maxLength;

            return nUrl;
        }

        /// <summary>
        /// Create a new Url by appending a block Url at the "normal" intersection in a root Url.
        /// </summary>
        /// <param name="root">The root Url.</param>
        /// <param name="block">The block Url.</param>
        /// <returns>A new Url that consists of root + block - intersection.</returns>
        public static Url AppendBlock(Url root, Url block)
        {
            // Index 0 drops only the first part of block.
            return AppendBlock(root, block, 0);
        }

    }
    #endregion
}
