/*
 * Event arguments that carry one FileData record in a settable property.
 */
using GartaVia.Models.DataBase;
using System;

namespace GartaVia.ViewModels
{
    public class ListBoxItemChangeEventArgs : EventArgs
    {
        public FileData data { get; set; }

    }
}
