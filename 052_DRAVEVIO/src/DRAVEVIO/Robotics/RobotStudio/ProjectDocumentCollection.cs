using RobotStudio.API.Core;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio
{
  /// <summary>
  /// a collection of project documents.
  /// </summary>
  public class ProjectDocumentCollection : ICollection<ProjectDocument>
  {
    /// <summary>
    /// All operations go straight to this list, so ownership, change notification and read-only
    /// rules are those of the list.
    /// </summary>
    private CmList<ProjectDocument> _list;

    internal ProjectDocumentCollection(CmList<ProjectDocument> list)
    {
      _list = list;
    }

    /// <summary>
    /// the object that this collection belongs to
    /// </summary>
    public ProjectObject Parent => _list.PublicParent;

    /// <summary>
    /// gets the project document at the specified index.
    /// </summary>
    /// <param name="index">index of requested document.</param>
    public ProjectDocument this[int index] => _list[index];

    /// <summary>
    /// gets the project document with the specified name.
    /// </summary>
    /// <param name="name">document name</param>
    public ProjectDocument this[string name] => _list.FirstOrDefault(d => d != null && d.Name == name);

    /// <summary>
    /// Adds a document to this collection.
    /// </summary>
    /// <param name="item">The document to add.</param>
    public void Add(ProjectDocument item)
    {
      // Membership rules such as duplicates or null items are enforced by the wrapped list, not
      // here.
      _list.Add(item);
    }

    /// <summary>
    /// Inserts a document in this collection at the specified position.
    /// </summary>
    /// <param name="index">The position where to insert the document.</param>
    /// <param name="item">The document to insert.</param>
    public void Insert(int index, ProjectDocument item)
    {
      _list.Insert(index, item);
    }

    /// <summary>
    /// Removes all documents from this collection.
    /// </summary>
    public void Clear()
    {
      _list.Clear();
    }

    /// <summary>
    /// Determines whether this collection contains a specific document.
    /// </summary>
    /// <param name="item">The argument to test.</param>
    /// <returns><c>true</c> if item is found in the collection; <c>false</c>
    /// otherwise.</returns>
    public bool Contains(ProjectDocument item)
    {
      // Membership test on the wrapped list; this collection adds no lookup of its own.
      return _list.Contains(item);
    }

    /// <summary>
    /// Copies the documents into an array.
    /// </summary>
    /// <param name="array">Destination array.</param>
    /// <param name="arrayIndex">Offset into the array.</param>
    public void CopyTo(ProjectDocument[] array, int arrayIndex)
    {
      _list.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Gets a number of documents in the collection.
    /// </summary>
    public int Count => _list.Count;

    /// <summary>
    /// Gets a value indicating whether this collection is read-only and does not
    /// allow adding/removing documents.
    /// </summary>
    public bool IsReadOnly => _list.IsReadOnly;

    /// <summary>
    /// Removes a specific document from this collection.
    /// </summary>
    /// <param name="item">The document to remove.</param>
    /// <returns><c>true</c> if obj was found and removed; <c>false</c> if not.</returns>
    public bool Remove(ProjectDocument item)
    {
      // Returns false when the document was not in the list, leaving the collection unchanged.
      return _list.Remove(item);
    }

    /// <summary>
    /// returns the index of a document in this collection.
    /// </summary>
    /// <param name="item">The document to find.</param>
    /// <returns>The index of the document, or -1 if not found.</returns>
    public int IndexOf(ProjectDocument item)
    {
      return _list.IndexOf(item);
    }

    /// <summary>
    /// Returns an enumeration that can be used to enumerate the documents in this
    /// collection.
    /// </summary>
    /// <returns>Enumerator that can be used to enumerate the documents in this collection.</returns>
    public IEnumerator<ProjectDocument> GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      // The non-generic enumerator shares the wrapped list's enumerator so both iterations see the
      // same order.
      return _list.GetEnumerator();
    }
  }
}
