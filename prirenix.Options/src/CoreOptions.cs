/*
 * Base for the option classes, providing a PropertyChanged event, a ConfigChanged flag and a
 * setter helper that the subclasses' properties route through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace prirenix.Options
{
    public class CoreOptions : ICoreOptions
    {
        #region member variable for ConfigChanged

        private bool _configChanged;

        #endregion
        #region public property for ConfigChanged

        public virtual bool ConfigChanged
        {
            get { return _configChanged; }
            set { SetOptionsProperty(ref _configChanged, value); }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares with the type's default equality, so assigning an equal value neither stores
        /// nor notifies; CallerMemberName fills name with the calling property's name.
        /// </summary>
        protected virtual void SetOptionsProperty<T>(ref T field, T value, [CallerMemberName]string name = "")
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Lets a class raise the event with a different sender, which is how forwarded child
        /// notifications are sent.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }
    }
}
