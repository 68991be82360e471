/*
 * Represents a role row with a task, role, name, two rights integers and a row index. Each
 * property setter saves its value and notifies subscribers through PropertyChanged, so bound grids
 * can follow edits.
 */
using System.ComponentModel;

namespace ComponentsLib.DesignUserControls
{
	class UserRole : INotifyPropertyChanged
	{
		private int task;
		private int role;
		private string name;
		private int rights;
		private int rights2;
		private int rowIndex;
		public event PropertyChangedEventHandler PropertyChanged;

		public string Name
		{
			get { return name; }
			set
			{
				// Notifies even when the assigned value equals the current one.
				name = value;
				NotifyPropertyChanged("Name");
			}
		}
		public int Role
		{
			get { return role; }
			set
			{
				role = value;
				NotifyPropertyChanged("Role");
			}
		}
		public int RowIndex
		{
			get { return rowIndex; }
			set
			{
				rowIndex = value;
				NotifyPropertyChanged("RowIndex");
			}
		}
		public int Rights
		{
			get { return rights; }
			set
			{
				rights = value;
				NotifyPropertyChanged("Rights");
			}
		}
		public int Rights2
		{
			get { return rights2; }
			set
			{
				rights2 = value;
				NotifyPropertyChanged("Rights2");
			}
		}
		public int Task
		{
			get { return task; }
			set
			{
				task = value;
				NotifyPropertyChanged("Task");
			}
		}
		public UserRole()
		{
			// Sets task to 1 and leaves rowIndex at the int default of 0; the fields are assigned
			// directly, so no events fire.
			task = 1;
			role = 0;
			name = "";
			rights = 0;
			rights2 = 0;

		}
		public UserRole(int task, int role, string name, int rights, int rights2, int rowIndex)
		{
			// All six values are stored as given, without checks or notifications.
			this.task = task;
			this.role = role;
			this.name = name;
			this.rights = rights;
			this.rights2 = rights2;
			this.rowIndex = rowIndex;
		}


		private void NotifyPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
