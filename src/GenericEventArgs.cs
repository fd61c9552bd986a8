/*
 * Event data holding one value that handlers can read or replace, with implicit conversions so the
 * value and its wrapper can stand in for each other.
 */
namespace Platform
{
    using System;
    
    public class GenericEventArgs<T> :
        EventArgs
    {
        #region Fields

        private T _Item;

        #endregion
        #region Constructors

        public GenericEventArgs()
        { }

        public GenericEventArgs(T value)
        {
            _Item = value;
        }

        #endregion
        #region Properties

        public T Item
        {
            get => _Item;
            set => _Item = value;
        }

        #endregion
        #region Methods

        /// <summary>
        /// A null wrapper converts to default(T), so reading never throws on null.
        /// </summary>
        public static implicit operator T(GenericEventArgs<T> source) => source == null ? default(T) : source.Item;

        /// <summary>
        /// A null value gives a null wrapper, not one holding null; value types never take this
        /// path.
        /// </summary>
        public static implicit operator GenericEventArgs<T>(T source) => source == null ? null : new GenericEventArgs<T>(source);

        #endregion
    }
}
