/*
 * The list that GetSimilarKeywords fills with its keyword results.
 */
using System.Collections.Generic;

namespace AE2
{
    public class SortableList<T> : List<T>
    {
    }
}
