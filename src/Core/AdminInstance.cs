/*
 * Turns server strings into each admin instance's roles, level and scope, and groups instances
 * under the Admin that shares their login. An AdminInstance finds or creates its Admin in the
 * given AdminList when it is built. The Admin's columns, icons and menu mostly read from its first
 * instance or summarise all of them. Role, range and cluster memberships live in dictionaries
 * whose int values act as marks during an update: 0 for an entry missing from the new string, 2
 * for a new one still to be registered, and 1 for a settled one. Menu clicks hand the item's
 * AdminAction tag to Module.DoAdminAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using melleVan.Controls;
using System.Windows;

namespace melleVan.Core
{
	public class AdminList : AdminDataList
	{
		/// <summary>
		/// Returns the first admin whose Login equals the argument, or null. The AdminInstance
		/// constructor uses it to group instances by login.
		/// </summary>
		public Admin GetAdminByLogin(string login)
		{
			foreach (Admin adm in this)
			{
				if (adm.Login == login)
					return adm; 
			}
			return null;
		}

		/// <summary>
		/// Searches every admin's instances for the instance ID and returns the owning admin, or
		/// null.
		/// </summary>
		public Admin GetAdminByInstId(string id)
		{
			foreach (Admin adm in this)
			{
				foreach (AdminInstance inst in adm.Admins)
				{
					if (inst.ID == id)
						return adm;
				}
			}
			return null;
		}
	}

	public class Admin : AdminDataBase
	{
		protected AdminInstanceList m_instances;

		private enum AdminLockState
		{
			AtLeastOneForeignLock,
			None,
			AtLeastOneInstance,
			AllInstances
		};

		/// <summary>
		/// The first instance with a non-zero LockState decides: negative gives
		/// AtLeastOneForeignLock, above 1 gives AllInstances, exactly 1 gives AtLeastOneInstance.
		/// None results when every instance has 0 or there are no instances. Example: locks 0 then
		/// 2 give AllInstances.
		/// </summary>
		private AdminLockState LockState
		{
			get {
				foreach (AdminInstance inst in Admins)
				{
					if (inst.LockState < 0)
						return AdminLockState.AtLeastOneForeignLock;
					else if (	inst.LockState > 1)
						return AdminLockState.AllInstances;
					else if (inst.LockState == 1)
						return AdminLockState.AtLeastOneInstance;
				}
				return AdminLockState.None;
			}
		}

		public string AdminTypeImageSrc { get; set; }
		public MCAdminModul Module { get; set; }
		/// <summary>
		/// This and the text properties below read from the first instance and return "no instance"
		/// when the admin has no instances.
		/// </summary>
		public string ID
		{
			get 
			{ 
				if (IsEmpty)
					return "no instance";
				return GetFirstInstance.ID;
			}
		}

		public string Login
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				return GetFirstInstance.Login;
			}
		}

		public string FullName
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				return GetFirstInstance.FullName;
			}
		}

		/// <summary>
		/// Returns wether this admin has ACL (true) or not (false)
		/// </summary>
		public string ACLStr
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				return GetFirstInstance.ACLStr;
			}
		}

		public string AuthMethod
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				return GetFirstInstance.AuthMethod;
			}
		}

		public string Scope
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				// With several instances the per-instance values are not shown: Scope reads
				// "Multiple Instances", and level, role and shell are blank.
				if (IsSingleInstance)
					return GetFirstInstance.Scope;
				return "Multiple Instances";
			}
		}

		public string LvlStr
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				if (IsSingleInstance)
					return GetFirstInstance.LvlStr;
				return "";
			}
		}

		public string RoleStr
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				if (IsSingleInstance)
					return GetFirstInstance.RoleStr;
				return "";
			}
		}

		public string ShellStr
		{
			get
			{
				if (IsEmpty)
					return "no instance";
				if (IsSingleInstance)
					return GetFirstInstance.ShellStr;
				return "";
			}
		}

		public AdminInstanceList Admins
		{
			get { return m_instances; }
		}

		public override AdminDataList Children
		{
			get 
			{
				// A single-instance admin is drawn as one row, so it exposes the shared empty list
				// instead of its one instance as a child.
				if (IsSingleInstance)
					return m_emptyDummyList;
				return Admins; 
			}
		}

		public bool IsEmpty
		{
			get { return m_instances.Count == 0; }
		}

		public bool IsSingleInstance
		{
			get { return m_instances.Count == 1; }
		}

		public AdminInstance GetFirstInstance
		{
			get { return (AdminInstance)m_instances[0]; }
		}

		public bool ReadOnly
		{
			get
			{
				// The loop returns on its first pass, so the first instance alone decides; an
				// admin with no instances counts as read-only.
				foreach (AdminInstance ai in m_instances)
				{
					if (ai.ReadOnly)
						return true;
					return false;
				}
				return true;
			}
		}

		public override string ColImgSrcType
		{
			get 
			{
				if (GetFirstInstance.Disabled)
					return "/ngadminX;component/Images/AdminPage/typeAdminDisabled.png";
				else if (IsSingleInstance) 
					return "/ngadminX;component/Images/AdminPage/typeAdmin.png";
				else 
					return "/ngadminX;component/Images/AdminPage/typeInstOf.png";
			}
		}

		public override string ColImgSrcState
		{

			get { 
				// Single-instance or read-only admins copy the first instance's icon. Otherwise
				// any edited instance gives the modified icon; if none is edited, lock states are
				// reduced to min and max, seeded with 99 and -99. Equal values copy the first
				// instance's icon. Min 0 gives stateLock (e.g. 0 and 1), max 0 gives stateFLock
				// (e.g. -1 and 0), and anything else, e.g. -1 and 2, gives stateMixLock.
				if (IsSingleInstance || ReadOnly)
					return GetFirstInstance.ColImgSrcState;

				int min = 99;
				int max = -99;

				foreach (AdminDataBase base0 in Admins)
				{
					if (base0 is AdminInstance)
					{
						AdminInstance inst = (AdminInstance)base0;
						if (inst.EditState != AdminInstance.AdminEditState.None)
							return "/ngadminX;component/Images/AdminPage/stateMod.png";
						if (inst.LockState > max)
							max = inst.LockState;
						if (inst.LockState < min)
							min = inst.LockState;
					}
				}
				if (min == max)
					return GetFirstInstance.ColImgSrcState;
				else if (min == 0)
					return "/ngadminX;component/Images/AdminPage/stateLock.png";
				else if (max == 0)
					return "/ngadminX;component/Images/AdminPage/stateFLock.png";
				else
					return "/ngadminX;component/Images/AdminPage/stateMixLock.png";
			}
		}

		public override bool HasImgType
		{
			get { return true; }
		}

		public override bool HasImgState
		{
			get { return true; }
		}
		
		public override string ColName
		{
			get 
			{ 
				string txt;
				if (FullName.Length == 0)
					txt = Login;
				else
					txt = FullName;
				if (GetFirstInstance.Disabled)
					txt += " - DISABLED";
				return txt;
			}
		}

		public override string ColLogin
		{
			get { return Login; }
		}

		public override string ColAuth
		{
			get { return AuthMethod; }
		}
		
		public override string ColACL
		{
			get { return ACLStr; }
		}

		public override string ColScope
		{
			get { return Scope; }
		}

		public override string ColLevel
		{
			get { return LvlStr; }
		}

		public override string ColRole
		{
			get { return RoleStr; }
		}

		public override string ColShell
		{
			get { return ShellStr; }
		}


		public override bool HasChildren
		{
			get { return Children.Count > 0; }
		}

		public Admin(MCAdminModul parentModule) : base(parentModule)
		{
			m_instances = new AdminInstanceList();
		}

		/// <summary>
		/// Multi-instance menu: read-only gives no menu, and AtLeastOneForeignLock matches no case,
		/// so res stays null. No locks or a partial lock offer Lock. All locked offers Unlock, a
		/// new instance and Remove. Each item's Tag holds the AdminAction that menu_Click passes
		/// on.
		/// </summary>
		public ContextMenu CreateContextMenu()
		{
			if (IsSingleInstance)
				return GetFirstInstance.CreateContextMenu();
			if (ReadOnly)
				return null;
			ContextMenu res = null;
			MenuItem m;
			switch (LockState)
			{
				case AdminLockState.None:
				case AdminLockState.AtLeastOneInstance:
					res = new ContextMenu();
					m = new MenuItem();
					m.Header = "Lock";
					m.Tag = AdminAction.LockInst;
					m.Click += menu_Click;
					res.Items.Add(m);
					break;
				case AdminLockState.AllInstances:
					res = new ContextMenu();
					m = new MenuItem();
					m.Header = "Unlock";
					m.Tag = AdminAction.UnlockInst;
					m.Click += menu_Click;
					res.Items.Add(m);
					res.Items.Add(new Separator());
					m = new MenuItem();
					m.Header = "Create New Instance...";
					m.Tag = AdminAction.NewInst;
					m.Click += menu_Click;
					res.Items.Add(m);
					m = new MenuItem();
					m.Header = "Remove";
					m.Tag = AdminAction.Delete;
					m.Click += menu_Click;
					res.Items.Add(m);
					break;

			}
			return res;
		}

		private void menu_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem)
			{
				// The Admin itself, not one of its instances, is passed as the target.
				Module.DoAdminAction(this, (AdminAction)((MenuItem)sender).Tag);
			}
		}
	}

	public class AdminInstanceList : AdminDataList
	{
		public AdminInstance GetAdminInst(string id)
		{
			foreach (AdminInstance inst in this)
			{
				if (inst.ID == id)
					return inst;
			}
			return null;
		}

		
	}

	public class AdminInstance : AdminDataBase
	{
		/// <summary>
		/// The owning Admin, found or created by login in the constructor.
		/// </summary>
		protected Admin m_instanceOf;
		protected bool m_global = false;  // means true: all ranges  false: not of all ranges 
		/// <summary>
		/// Role membership, using the 0/1/2 update marks set by SetRolesFromDllString.
		/// </summary>
		protected Dictionary<AdminRole, int> m_inRoles;
		protected AdminLevel m_level;

		/// <summary>
		/// Range and cluster memberships. Only values above 0 count as access in IsInRange and
		/// IsInCluster.
		/// </summary>
		protected Dictionary<AdminRange, int> m_inRanges;
		protected Dictionary<AdminCluster, int> m_inCluster;
		protected string m_scopeString = "";
		protected string m_roleString = "";

		public enum AdminEditState
		{
			None,
			New,
			Modified,
			Deleted
		}

		public MCAdminModul Module { get; set; }
		public Admin InstanceOf 
		{
			get { return m_instanceOf; }
		}

		/// <summary>
		/// Returns true if this AdminInstance is global (not range specific)
		/// </summary>
		public bool IsGlobal
		{
			get { return m_global; }
		}

		/// <summary>
		/// returns true if this AdminInstance has access (from global or range access) 
		/// to range, false if not
		/// </summary>
		/// <param name="range">range to check</param>
		/// <returns></returns>
		public bool IsInRange(AdminRange range)
		{
			return (m_global || (m_inRanges.ContainsKey(range) && m_inRanges[range] > 0));
		}

		/// <summary>
		/// returns true if this AdminInstance has access (from global, range or cluster access) 
		/// to cluster, false if not
		/// </summary>
		/// <param name="cluster">cluster to check</param>
		/// <returns></returns>
		public bool IsInCluster(AdminCluster cluster)
		{
			// Cluster access also follows from range or global access, so an instance can reach a
			// cluster that has no entry in m_inCluster.
			return (IsInRange(cluster.Range) || (m_inCluster.ContainsKey(cluster) && m_inCluster[cluster] > 0));
		}


		protected string m_id;
		public string ID
		{
			get { return m_id; }
		}

		public string Login
		{
			get;
			set;
		}

		public string FullName
		{
			get;
			set;
		}

		public string AuthMethod
		{
			get;
			set;
		}

		public int ACL
		{
			get;
			set;
		}

		/// <summary>
		/// Returns wether this instance has ACL (true) or not (false)
		/// </summary>
		public string ACLStr
		{
			// Any non-zero ACL, negative included, gives "Yes".
			get { return ACL == 0 ? "No" : "Yes"; }
		}

		/// <summary>
		/// A signed value: positive values drive the own-lock icons and menus, negative ones the
		/// foreign-lock icons, and a magnitude above 1 picks the instance variants.
		/// </summary>
		public int LockState
		{
			get;
			set; 
		}

		public bool ReadOnly
		{
			get;
			set;
		}

		public bool Disabled
		{
			get;
			set; 
		}

		public AdminEditState EditState
		{
			get;
			set; 
		}

		public int Shell
		{
			get;
			set;
		}

		public string ShellStr
		{
			get
			{
				// Only -1, 0 and 1 have names; any other shell value shows blank.
				switch (Shell)
				{
					case -1:
						return "No";
					case 0:
						return "Standard";
					case 1:
						return "Restricted";
					default:
						return "";
				}
			}
		}


		public string LvlStr
		{
			get
			{
				if (m_level == null)
					return "";
				// Zero-padded to two digits, e.g. level 5 gives "05".
				return string.Format("{0:00}", m_level.Level); 
			}
		}

		/// <summary>
		/// Returns a newline separated list of the roles of this instance 
		/// </summary>
		/// <returns></returns>
		public string RoleStr
		{
			get { return m_roleString; }
		}

		/// <summary>
		/// Returns a String of a list for the scope of this instance 
		/// </summary>
		/// <returns></returns>
		public string Scope 
		{
			get { return m_scopeString; }
		}


		public override string ColImgSrcType
		{
			get
			{
				if (Disabled)
					return "/ngadminX;component/Images/AdminPage/typeInstDisabled.png";
				else
					return "/ngadminX;component/Images/AdminPage/typeInst.png";
			}
		}

		public override string ColImgSrcState
		{
			get 
			{ 
				string res = "/ngadminX;component/Images/AdminPage/";
				// Edit state wins over lock state. Without an edit, the checks run in order: 1 own
				// lock, above 1 instance lock, below -1 foreign instance lock, -1 foreign lock,
				// then read-only, then none. Testing < -1 before < 0 is what tells -2 from -1.
				switch (EditState)
				{
					case AdminEditState.New:
						res += "stateNew.png";
						break;
					case AdminEditState.Deleted:
						res += "stateDel.png";
						break;
					case AdminEditState.Modified:
						res += "stateMod.png";
						break;

					default:
						if (LockState == 1)
							res += "stateLock.png";
						else if (LockState > 1)
							res += "stateLockInst.png";
						else if (LockState < -1)
							res += "stateFLockInst.png";
						else if (LockState < 0)
							res += "stateFLock.png";
						else if (ReadOnly)
							res += "stateReadOnly.png";
						else 
							res += "stateNone.png";
						break;
				}

				return res; 
			}
		}

		public override bool HasImgType
		{
			get { return true; }
		}

		public override bool HasImgState
		{
			get { return true; }
		}

		public override string ColName
		{
			get 
			{ 
				string txt;
				// In Admin tree order the row shows the instance ID and blanks login, auth and
				// ACL. Other orders show the full name, or the login when the name is empty.
				if (m_parentModule.TreeOrder == AdminTreeOrders.Admin)
					txt = ID;
				else
				{
					if (FullName.Length == 0)
						txt = Login;
					else
						txt = FullName;
				}
				if (Disabled)
					txt += " - DISABLED";
				return txt;
			}
		}

		public override string ColLogin
		{
			get 
			{
				if (m_parentModule.TreeOrder == AdminTreeOrders.Admin)
					return "";
				return Login;
			}
		}

		public override string ColAuth
		{
			get 
			{
				if (m_parentModule.TreeOrder == AdminTreeOrders.Admin)
					return "";
				return AuthMethod; 
			}
		}
		
		public override string ColACL
		{
			get 
			{
				if (m_parentModule.TreeOrder == AdminTreeOrders.Admin)
					return "";
				return ACLStr; 
			}
		}

		public override string ColScope
		{
			get 
			{
				return Scope;
			}
		}

		public override string ColLevel
		{
			get { return LvlStr; }
		}

		public override string ColRole
		{
			get { return RoleStr; }
		}

		public override string ColShell
		{
			get { return ShellStr; }
		}

		public override Thickness FirstColMargin
		{
			get { return m_noMargin; }
		}

		/// <summary>
		/// Moves this instance between level lists. Setting the same level does nothing. Otherwise
		/// the instance leaves the old level's Admins and joins the level that GetLevel finds or
		/// creates, without a duplicate entry.
		/// </summary>
		public void SetLevel(int lvl, AdminLevelList levels)
		{
			if (m_level != null)
			{
				if (m_level.Level == lvl)
					return;
				m_level.Admins.Remove(this);
			}
			AdminLevel newLvl = levels.GetLevel(m_parentModule, lvl);
			if (!newLvl.Admins.Contains(this))
				newLvl.Admins.Add(this);
			m_level = newLvl;
		}

		/// <summary>
		/// Syncs roles with a comma-separated list of role numbers. Empty input detaches the
		/// instance from every role. Otherwise existing roles are marked 0, and each listed role
		/// becomes 1 if known or is added with 2. Then each 2 registers with its role and becomes
		/// 1, and each 0 is detached and dropped. Example: old {4} with input "4,7" keeps 4 and
		/// adds 7; input "7" afterwards removes 4.
		/// </summary>
		public void SetRolesFromDllString(string dllString, AdminRoleList roles)
		{
			m_roleString = "";
			if (dllString.Length == 0)
			{
				foreach (AdminRole role in m_inRoles.Keys)
					role.Admins.Remove(this);
				m_inRoles.Clear();
				return;
			}
			string[] rolez = dllString.Split(MCAdminModul.m_splitComma, StringSplitOptions.RemoveEmptyEntries);
			List<AdminRole> lrz = new List<AdminRole>();
			// Keys are copied to a list first so no values change while the key collection is
			// being enumerated. The same pattern repeats below.
			foreach (AdminRole role in m_inRoles.Keys)
				lrz.Add(role);
			foreach (AdminRole role in lrz)
				m_inRoles[role] = 0;
			for (int i = 0; i < rolez.Length; ++i)
			{
				// Each entry must be an integer, or Convert.ToInt32 throws.
				int nr = Convert.ToInt32(rolez[i]);
				AdminRole role = roles.GetRole(nr);
				if (role == null)
				{
					// An unknown role number gets a placeholder role named "?", added to the
					// shared list so later lookups find it.
					role = new AdminRole(m_parentModule, nr, "?");
					roles.Add(role);
				}

				// Role names are joined one per line, in input order.
				if (m_roleString.Length != 0)
					m_roleString += "\n";
				m_roleString += role.Name;

				if (m_inRoles.ContainsKey(role))
					m_inRoles[role] = 1;
				else
					m_inRoles.Add(role, 2);
			}
			lrz.Clear();
			List<AdminRole> removeList = new List<AdminRole>();
			foreach (AdminRole role in m_inRoles.Keys)
			{
				if (m_inRoles[role] == 2)
				{
					lrz.Add(role);
					if (!role.Admins.Contains(this))
						role.Admins.Add(this);
				}
				else if (m_inRoles[role] == 0) 
					removeList.Add(role);
			}
			foreach (AdminRole role in lrz)
				m_inRoles[role] = 1;
			foreach (AdminRole role in removeList)
			{
				role.Admins.Remove(this);
				m_inRoles.Remove(role);
			}
		}

		protected void AddToScopeString(string addScope)
		{
			if (m_scopeString != "")
				m_scopeString += "\n"; 
			m_scopeString	+= addScope;
		}

		/// <summary>
		/// Syncs range and cluster access with a comma-separated list of "range;cluster" items,
		/// using the same 0/1/2 marks as SetRolesFromDllString. Items with an empty range part are
		/// skipped. "*GlobalAdmin;" makes the instance global, "3;*RangeAdmin" grants range 3,
		/// "3;web_3" grants cluster web_3 of range 3, and "3;" only makes GetRange look up range 3.
		/// Every item needs a semicolon, or szp[1] is out of bounds.
		/// </summary>
		public void SetScopeFromDllString(string dllString, AdminRangeList ranges)
		{
			m_scopeString = "";
			
			List<AdminCluster> lcz = new List<AdminCluster>();
			List<AdminRange> lrz = new List<AdminRange>();
			foreach (AdminRange range in m_inRanges.Keys)
				lrz.Add(range);
			foreach (AdminRange range in lrz)
				m_inRanges[range] = 0;
			lrz.Clear();
			foreach (AdminCluster cluster in m_inCluster.Keys)
				lcz.Add(cluster);
			foreach (AdminCluster cluster in lcz)
				m_inCluster[cluster] = 0;
			lcz.Clear();

			string[] szpz = dllString.Split(MCAdminModul.m_splitComma, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < szpz.Length; ++i)
			{
				string[] szp = szpz[i].Split(MCAdminModul.m_splitSemicol, StringSplitOptions.None);
				if (szp[0].Length == 0)
					continue;

				// Global access ends the parse: later items are ignored, the memberships are
				// cleared and the instance is added to every range. Scope text from earlier items
				// stays, so "3;*RangeAdmin,*GlobalAdmin;" shows range 3's name followed by the
				// global range's.
				if (szp[1].Length == 0 && szp[0] == "*GlobalAdmin")
				{
					m_global = true;
					AddToScopeString(m_parentModule.GlobalRange.FullName);
					m_inRanges.Clear();
					m_inCluster.Clear();
					foreach (AdminRange range in ranges)
						range.AddRangeAmdinInst(this);
					return;
				}
				
				// GetRange is called before the empty-cluster check, so an item like "3;" still
				// reaches it.
				AdminRange range2 = ranges.GetRange(m_parentModule, Convert.ToInt32(szp[0]));
				if (szp[1].Length == 0)
					continue;
				if (szp[1] == "*RangeAdmin")
				{
					AddToScopeString(range2.FullName);
					if (m_inRanges.ContainsKey(range2))
						m_inRanges[range2] = 1;
					else
						m_inRanges.Add(range2, 2);
				}
				else
				{
					AdminCluster cluster = range2.Clusters.GetCluster(szp[1]);
					if (cluster == null)
						cluster = new AdminCluster(m_parentModule, ranges, szp[1] + "_removed Cluster");
					AddToScopeString(cluster.FullName);
					if (m_inCluster.ContainsKey(cluster))
						m_inCluster[cluster] = 1;
					else
						m_inCluster.Add(cluster, 2);
				}
			}
			// Reached only when no global item was found, so a flag still set here comes from an
			// earlier call and is withdrawn from every range.
			if (m_global)
			{
				m_global = false;
				foreach (AdminRange range in ranges)
					range.RemoveAmdinInst(this);
			}

			List<AdminCluster> remC = new List<AdminCluster>();
			List<AdminRange> remR = new List<AdminRange>();
			// Clusters are swept after all range marks are set, so IsInRange reflects the new
			// scope. A dropped cluster keeps this instance in its Admins while range access still
			// covers it.
			foreach (AdminCluster cluster in m_inCluster.Keys)
			{
				switch (m_inCluster[cluster])
				{
					case 0:
						remC.Add(cluster);
						if (!IsInRange(cluster.Range))
							cluster.Admins.Remove(this);
						break;
					case 2:
						cluster.AddAmdinInst(this);
						lcz.Add(cluster);
						break;
					default:
						break;
				}
			}
			foreach (AdminCluster cluster in remC)
				m_inCluster.Remove(cluster);
			foreach (AdminCluster cluster in lcz)
				m_inCluster[cluster] = 1;


			// Ranges marked 0 release the instance and new ones (2) register it. Both dictionary
			// changes are applied after the loop ends.
			foreach (AdminRange range in m_inRanges.Keys)
			{
				switch (m_inRanges[range])
				{
					case 0:
						remR.Add(range);
						range.RemoveAmdinInst(this);
						break;
					case 2:
						range.AddRangeAmdinInst(this);
						lrz.Add(range);
						break;
					default:
						break;
				}
			}
			foreach (AdminRange range in remR)
				m_inRanges.Remove(range);
			foreach (AdminRange range in lrz)
				m_inRanges[range] = 1;
		}

		/// <summary>
		/// Instances with the same Login share one Admin, which is created and added to intoList
		/// the first time that login is seen. The instance joins it unless an instance with the
		/// same ID is already there. The Admin's Module is set only when the Admin is created here.
		/// </summary>
		public AdminInstance(MCAdminModul parentModule, string id, string login, AdminList intoList, MCAdminModul module) : base(parentModule)
		{
			Module = module;
			m_id = id;
			Login = login;
			m_inRanges = new Dictionary<AdminRange, int>();
			m_inCluster = new Dictionary<AdminCluster, int>();
			m_inRoles = new Dictionary<AdminRole, int>();

			m_instanceOf = intoList.GetAdminByLogin(Login);
			if (m_instanceOf == null)
			{
				m_instanceOf = new Admin(parentModule);
				m_instanceOf.Module = Module;
				intoList.Add(m_instanceOf);
			}
			if (m_instanceOf.Admins.GetAdminInst(ID) == null)
				m_instanceOf.Admins.Add(this);
		}

		/// <summary>
		/// Edit or Show comes first, depending on an own lock, and read-only instances stop there.
		/// Above 1 offers Unlock (instance), a new instance and Remove. Exactly 1 offers Unlock and
		/// Remove, and 0 offers Lock. A foreign lock adds nothing after the separator.
		/// </summary>
		public ContextMenu CreateContextMenu()
		{
			ContextMenu res = new ContextMenu();
			MenuItem m = new MenuItem();
			if (LockState > 0)
				m.Header = "Edit...";
			else
				m.Header = "Show...";
			m.Tag = AdminAction.Edit;
			m.Click += menu_Click;
			res.Items.Add(m);
			if (ReadOnly)
				return res;
			res.Items.Add(new Separator());
			if (LockState > 1)
			{
				m = new MenuItem();
				m.Header = "Unlock";
				m.Tag = AdminAction.UnlockInst;
				m.Click += menu_Click;
				res.Items.Add(m);
				res.Items.Add(new Separator());
				m = new MenuItem();
				m.Header = "Create New Instance...";						
				m.Tag = AdminAction.NewInst;
				m.Click += menu_Click;
				res.Items.Add(m);
				m = new MenuItem();
				m.Header = "Remove";						
				m.Tag = AdminAction.Delete;
				m.Click += menu_Click;
				res.Items.Add(m);
			}
			else if (LockState > 0)
			{
				m = new MenuItem();
				m.Header = "Unlock";
				m.Tag = AdminAction.Unlock;
				m.Click += menu_Click;
				res.Items.Add(m);
				res.Items.Add(new Separator());
				m = new MenuItem();
				m.Header = "Remove";						
				m.Tag = AdminAction.Delete;
				m.Click += menu_Click;
				res.Items.Add(m);
			}
			else if (LockState == 0)
			{
				m = new MenuItem();
				m.Header = "Lock";
				m.Tag = AdminAction.LockInst;
				m.Click += menu_Click;
				res.Items.Add(m);
			}

			return res;
		}

		private void menu_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem)
			{
				Module.DoAdminAction(this, (AdminAction)((MenuItem)sender).Tag);
			}
		}

		/// <summary>
		/// Detaches from every range when global, then from each cluster, range, role and level it
		/// is listed in, and finally from its Admin.
		/// </summary>
		public override void RemoveThis()
		{
			base.RemoveThis();
			if (m_global)
			{
				foreach (AdminRange range in m_parentModule.AllRanges)
					range.RemoveAmdinInst(this);
			}
			List<AdminCluster> lcz = new List<AdminCluster>();
			foreach (AdminCluster cluster in m_inCluster.Keys)
				lcz.Add(cluster);
			foreach (AdminCluster cluster in lcz)
				cluster.Admins.Remove(this);
			List<AdminRange> lrz = new List<AdminRange>();
			foreach (AdminRange range in m_inRanges.Keys)
				lrz.Add(range);
			foreach (AdminRange range in lrz)
				range.RemoveAmdinInst(this);
			List<AdminRole> loy = new List<AdminRole>();
			foreach (AdminRole levl in m_inRoles.Keys)
				loy.Add(levl);
			foreach (AdminRole levl in loy)
				levl.Admins.Remove(this);
			if (m_level != null)
				m_level.Admins.Remove(this);
			m_instanceOf.Admins.Remove(this);
		}

		public override void NotifyAllPropertyChanged()
		{
			base.NotifyAllPropertyChanged();
			// The Admin's columns come from its instances, so it is refreshed too.
			InstanceOf.NotifyAllPropertyChanged();
		}
	}
}
