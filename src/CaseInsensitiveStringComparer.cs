/*
 * Orders any two objects by their ToString text, ignoring case; null arguments throw.
 */
using System.Collections;

class CaseInsensitiveStringComparer : IComparer
{
    int IComparer.Compare(object x, object y)
    {
        return new CaseInsensitiveComparer().Compare(x.ToString(), y.ToString());
    }
}
