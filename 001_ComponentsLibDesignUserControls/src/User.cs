/*
 * Holds one user record: task, code, name, password, role and two rights integers. Each property
 * setter stores the value and then raises PropertyChanged with that property's name, letting bound
 * views refresh field by field.
 */
using System.ComponentModel;

namespace ComponentsLib.DesignUserControls
{
	class User : INotifyPropertyChanged
	{
		private int task;
		private int code;
		private string name;
		private string password;
		private int role;
		private int rightsGranted;
		private int rightsTakenAway;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sets the fields directly, so creating a user raises no change events; this is the
		/// class's only constructor.
		/// </summary>
		public User(int task, int code, string name, string password, int role, int rightsGranted, int rightsTakenAway)
		{
			this.task = task;
			this.code = code;
			this.name = name;
			this.password = password;
			this.role = role;
			this.rightsGranted = rightsGranted;
			this.rightsTakenAway = rightsTakenAway;
		}
		public int Task
		{
			get { return task; }
			set
			{
				// Like every setter here, this raises the event even when the value is unchanged.
				task = value;
				NotifyPropertyChanged("Task");
			}
		}
		public int Code
		{
			get { return code; }
			set
			{
				code = value;
				NotifyPropertyChanged("Code");
			}
		}
		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				NotifyPropertyChanged("Name");
			}
		}
		public string Password
		{
			get { return password; }
			set
			{
				password = value;
				NotifyPropertyChanged("Password");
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
		public int RightsGranted
		{
			get { return rightsGranted; }
			set
			{
				rightsGranted = value;
				NotifyPropertyChanged("RightsGranted");
			}
		}
		public int RightsTakenAway
		{
			get { return rightsTakenAway; }
			set
			{
				rightsTakenAway = value;
				NotifyPropertyChanged("RightsTakenAway");
			}
		}
		private void NotifyPropertyChanged(string name)
		{
			// Nothing is raised while no handler is subscribed.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
