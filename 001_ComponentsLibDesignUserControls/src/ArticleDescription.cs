/*
 * Holds one article description entry (action code, index, title, text) and raises PropertyChanged
 * with the property's name whenever a setter stores a value.
 */
using System.ComponentModel;

namespace ComponentsLib.DesignUserControls {
  internal class ArticleDescription : INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;

    private int action;
    private int descriptionIndex;
    private string descriptionTitle;
    private string description;

    public ArticleDescription(int action, int descriptionIndex, string descriptionTitle, string description) {
      this.action = action;
      this.descriptionIndex = descriptionIndex;
      this.descriptionTitle = descriptionTitle;
      this.description = description;
    }

    /// <summary>
    /// Default entry starts at action 1 and index 1, with empty rather than null title and text.
    /// </summary>
    public ArticleDescription() {
      action = 1;
      descriptionIndex = 1;
      descriptionTitle = "";
      description = "";
    }

    public int Action {
      get { return action; }
      set {
        // No equality check, so assigning the same value still raises the event.
        action = value;
        NotifyPropertyChanged("Action");
      }
    }

    public int DescriptionIndex {
      get { return descriptionIndex; }
      set {
        descriptionIndex = value;
        NotifyPropertyChanged("DescriptionIndex");
      }
    }

    public string DescriptionTitle {
      get { return descriptionTitle; }
      set {
        descriptionTitle = value;
        NotifyPropertyChanged("DescriptionTitle");
      }
    }

    public string Description {
      get { return description; }
      set {
        description = value;
        NotifyPropertyChanged("Description");
      }
    }

    private void NotifyPropertyChanged(string name) {
      // Raises nothing when no handler is subscribed; the name passed must match the property name
      // for listeners to match it.
      if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
  } // end class
} // end ns
