/*
 * Sorted dictionary whose indexer first inserts a value from the DefaultValue factory for a
 * missing key, then reads or writes.
 */
using System;
using System.Collections.Generic;

namespace Sofa.Util.Collections
{
    public class SortedLazyList<TKey, TValue> : SortedList<TKey, TValue>
        where TKey : notnull
    {
        public TValue this[ TKey key ]
        {
            get { AddIfNotAvailable( key ); return base[ key ]; }
            set { AddIfNotAvailable( key ); base[ key ] = value; }
        }

        void AddIfNotAvailable( TKey key )
        {
            if ( !ContainsKey( key ) )
                Add( key, DefaultValue() );
        }

        /// <summary>
        /// Left unchanged, the factory stores default(TValue), which is null for reference types.
        /// </summary>
        public Func<TValue> DefaultValue = () => default!;
    }
}
