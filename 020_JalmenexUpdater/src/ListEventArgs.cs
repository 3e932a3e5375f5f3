/*
 * Event arguments that carry a list; the reference is kept as given and exposed through a
 * getter-only List property.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.Updater {
    public class ListEventArgs<T> : EventArgs {
        private IList<T> list;

        public IList<T> List {
            get {
                return list;
            }
        }

        public ListEventArgs(IList<T> list) {
            this.list = list;
        }
    }
}
