/*
 * Holds a category's name together with a FileType and a RecType tag, with no behaviour beyond
 * property storage.
 */
using System;
using GartaVia.Common;

namespace GartaVia.Models
{
    class Category
    {
        public string Name
        {
            get;
            set;
        }

        public FileType Type
        {
            get;
            set;
        }

        public RecType Tag
        {
            get;
            set;
        }

    }
}
