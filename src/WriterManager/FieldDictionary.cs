/*
 * Holds named field generators, each keyed by category and type and holding a function that turns
 * a format string into text. FieldDictionaryEntry describes a generator, FieldItem records a field
 * the user placed, and FieldDictionary stores entries and resolves an item or a category/type pair
 * to text. Entries and items build the same key, so an item finds its entry only while the two
 * agree on category and type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WriterManager
{
    /// <summary>
    /// One generator: its formats are the choices offered, and Function makes the text for a given
    /// format.
    /// </summary>
    public class FieldDictionaryEntry : IComparable<FieldDictionaryEntry>
    {
        public string ID { get; private set; }
        public string Category { get; private set; }
        public string Type { get; private set; }
        public string[] Formats { get; private set; }
        public bool Customizable { get; private set; }
        public Func<string, string> Function { get; private set; }

        public FieldDictionaryEntry(string category, string type, string[] formats, bool customizable, Func<string, string> function)
        {
            Category = category;
            Type = type;
            Formats = formats;
            Customizable = customizable;
            Function = function;

            // The key puts type first, so category "Date" and type "Now" give "Now:Date"; the same
            // layout is rebuilt in FieldItem and in FieldDictionary's lookups.
            ID = string.Format("{1}:{0}", category, type);
        }

        /// <summary>
        /// Ordering by ID sorts entries by type first and then by category.
        /// </summary>
        public int CompareTo(FieldDictionaryEntry other)
        {
            return ID.CompareTo(other.ID);
        }
    }

    /// <summary>
    /// A placed field: only category, type and the chosen format are kept, and its text is fetched
    /// from a FieldDictionary when needed.
    /// </summary>
    public class FieldItem
    {
        // --- Properties ------------------------------------------------------

        public string Category { get; private set; }
        public string Type { get; private set; }
        public string Format { get; private set; }

        public string ID { get; private set; }

        // --- Constructor -----------------------------------------------------

        public FieldItem(string category, string type, string format)
        {
            Category = category;
            Type = type;
            Format = format;
            ID = string.Format("{1}:{0}", category, type);
        }
    }

    /// <summary>
    /// Entries are kept sorted by ID, and categories are listed in the order they were first added.
    /// </summary>
    public class FieldDictionary : IEnumerable<FieldDictionaryEntry>
    {
        private SortedDictionary<string, FieldDictionaryEntry> Entries;
        private List<string> Categories;

        public FieldDictionary()
        {
            Entries = new SortedDictionary<string, FieldDictionaryEntry>();
            Categories = new List<string>();
        }

        /// <summary>
        /// An entry whose ID is already present is dropped silently, so the first entry added for a
        /// category/type pair is the one kept.
        /// </summary>
        public void AddEntry(FieldDictionaryEntry entry)
        {
            if (!Exists(entry))
            {
                Entries.Add(entry.ID, entry);
                if (!Categories.Contains(entry.Category))
                    Categories.Add(entry.Category);
            }
        }

        public bool Exists(FieldDictionaryEntry entry)
        {
            return Entries.ContainsKey(entry.ID);
        }

        public bool Exists(FieldItem item)
        {
            return Exists(item.Category, item.Type);
        }

        public bool Exists(string category, string type)
        {
            return Entries.ContainsKey(string.Format("{1}:{0}", category, type));
        }

        public string[] GetCategories()
        {
            return Categories.ToArray();
        }

        public string GetValue(FieldItem item)
        {
            return GetValue(item.Category, item.Type, item.Format);
        }

        /// <summary>
        /// Any failure gives "#": an unknown pair, a function returning null or empty, or a
        /// function that throws.
        /// </summary>
        public string GetValue(string category, string type, string format)
        {
            FieldDictionaryEntry entry = GetEntry(category, type);
            try
            {
                string result = entry != null ? GetEntry(category, type).Function(format) : null;
                return string.IsNullOrEmpty(result) ? "#" : result;
            }
            catch
            {
                return "#";
            }
        }

        /// <summary>
        /// Returns null for an unknown pair rather than throwing.
        /// </summary>
        public FieldDictionaryEntry GetEntry(string category, string type)
        {
            return Exists(category, type) ? Entries[string.Format("{1}:{0}", category, type)] : null;
        }

        public IEnumerator<FieldDictionaryEntry> GetEnumerator()
        {
            return Entries.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Entries.Values.GetEnumerator();
        }
    }
}
