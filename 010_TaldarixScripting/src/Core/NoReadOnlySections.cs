/*
 * Read-only section provider that allows insertion at any offset and returns every requested range
 * as deletable, so AvalonEdit never blocks an edit; it holds no state.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace Taldarix.Scripting.Core
{
    /// <summary>
    /// Read-only section provider that marks no part of the document as read-only.
    /// </summary>
    public class NoReadOnlySections : IReadOnlySectionProvider
    {
        public static readonly NoReadOnlySections Instance = new NoReadOnlySections();

        public NoReadOnlySections() {}

        /// <summary>
        /// Returns true.
        /// </summary>
        public bool CanInsert(int offset)
        {
            return true;
        }

        /// <summary>
        /// Returns the whole segment, as nothing is read-only.
        /// </summary>
        public IEnumerable<ISegment> GetDeletableSegments(ISegment segment)
        {
            // Because this check sits inside an iterator, a null segment is rejected when the
            // result is enumerated, not when the method is called.
            if (segment == null)
                throw new ArgumentNullException("segment");

            yield return segment;
        }
    }
}
