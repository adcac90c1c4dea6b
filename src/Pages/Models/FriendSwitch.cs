/*
 * Holds one friend's selection state and raises OnToggled when that state changes after
 * construction.
 */
using System;

namespace NorreNex.Pages.Models
{
    public class FriendSwitch
    {
        public string Name { get; set; }
        /// <summary>
        /// Null only until the constructor assigns it. The first assignment from null stores the
        /// value without firing OnToggled, so building the object raises no event. Later, a change
        /// such as true to false fires it, and setting the same value again does not.
        /// </summary>
        private bool? _isSelected;
        public bool IsSelected { 
            get {
                return (bool)_isSelected;
            } set {
                if(_isSelected != null && (bool)_isSelected != value)
                {
                    _isSelected = value;
                    this.OnToggled(this, new EventArgs());
                } else {
                    _isSelected = value;
                }
            }
        }
        public string UserId { get; set; }
        public event EventHandler<EventArgs> OnToggled = delegate {};
        public FriendSwitch(string name, bool isSelected, string userId)
        {
            this.Name = name;
            this.IsSelected = isSelected;
            this.UserId = userId;
        }
    }
}
