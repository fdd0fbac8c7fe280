namespace DataManager
{
  using System;
  using System.Collections;
  using System.Management; ////references system.management.dll
  using System.Data.SqlClient; ////Reference System.Data.dll
  using System.Text;
  using System.Globalization;

  /// <summary>
  /// Opens WMI connections, builds WMI queries and collects host data.
  /// </summary>
  public class WmiManager
  {
    #region "Variable decleration"
    private Hashtable columnlist = new Hashtable();
    #endregion

    public static ManagementScope GetWmiScope(string serverName, 
                                              ref string errMsg)
    {
      ManagementScope scope = null;
      ConnectionOptions connObj = new ConnectionOptions();
      
      // The comparison ignores case, but only the exact machine name counts as local; names such
      // as "localhost" or "." take the remote branch.
      if (String.Compare(serverName, Environment.MachineName, true, 
                         CultureInfo.CurrentCulture) == 0)
      {
        scope = new ManagementScope(@"\ROOT\CIMV2", connObj);
      }
      else
      {
        scope = new ManagementScope(@"\\" + serverName + @"\root\cimv2", 
                                    connObj);
        scope.Options.Impersonation = ImpersonationLevel.Impersonate;
      }

      // Check for connection
      try
      {
        // Only the three caught exception types become a null scope with errMsg set. Any other
        // exception reaches the caller.
        scope.Connect();
        return scope;
      }

      //Not able to conect with the server.
      catch (ManagementException mgmExp)
      {
        errMsg = mgmExp.Message;
        return null;
      }
      catch (System.Runtime.InteropServices.COMException wmiCOMExp)
      {
        errMsg = wmiCOMExp.Message;
        return null;
      }
      catch (UnauthorizedAccessException uauExp)
      {
        errMsg = uauExp.Message;
        return null;
      }
    }

    public static ManagementScope GetWmiScope(string serverName,
                                              string username,
                                              string password,
                                              ref string errMsg)
    {
      ManagementScope scope = null;
      ConnectionOptions connObj = new ConnectionOptions();
      // errMsg is cleared first, so a successful connection leaves it empty.
      errMsg = string.Empty;
      if (String.Compare(serverName, Environment.MachineName, true,
                         CultureInfo.CurrentCulture) == 0)
      {
        // WMI rejects user credentials on local connections, so the local scope is built without
        // them.
        scope = new ManagementScope(@"\ROOT\CIMV2", connObj);
      }
      else
      {
        // Remote connections use Kerberos with the supplied account and can enable privileges on
        // the remote host.
        connObj.Authority = "kerberos:exampledomain\\" + serverName;
        connObj.Username = username;
        connObj.Password = password;
        connObj.Impersonation = System.Management.ImpersonationLevel.Impersonate;
        connObj.Authentication = System.Management.AuthenticationLevel.Default;
        connObj.EnablePrivileges = true; 
        scope = new ManagementScope(@"\\" + serverName + @"\root\cimv2",
                                    connObj);
      }
      // Check for connection
      try
      {
        scope.Connect();
        return scope;
      }
      //Not able to conect with the server.
      catch (ManagementException mgmExp)
      {
        errMsg = mgmExp.Message;
        return null;
      }
      catch (System.Runtime.InteropServices.COMException wmiCOMExp)
      {
        errMsg = wmiCOMExp.Message;
        return null;
      }
      catch (UnauthorizedAccessException uauExp)
      {
        errMsg = uauExp.Message;
        return null;
      }
    }

    public string CreateWmiQuery(string className, string condition, 
                                 params string[] columns)
    {
      StringBuilder sb = new StringBuilder();
      //Selecting required columns.
      sb.Append("Select ");

      // The Hashtable holds the names of this query only, so a column repeated within one call
      // throws ArgumentException while a later query on this instance may ask for it again.
      columnlist.Clear();
      if (columns != null && columns.Length > 0)
      {
        foreach (string column in columns)
        {
          columnlist.Add(column, "");
          sb.Append(column);
          sb.Append(" , "); //Seperators for fields
        }
        // Removing the two characters before the final space turns "Select Name , Size , " into
        // "Select Name , Size " so the next append gives "Select Name , Size  from X".
        sb.Remove(sb.Length - 3, 2); // To remove the last ','
      }
      else
      {
        sb.Append("*"); // No columns asks for all of them.
      }

      sb.Append(" from ");
      sb.Append(className);

      if (!string.IsNullOrEmpty(condition))
      {
          sb.Append(" where ");
          sb.Append(condition);
      }

      return sb.ToString();
    }

    //This function will retrieve the property values returned by the given WMI queries.
		public static void GetHostData(ManagementScope scope, ArrayList wmiQueries, ref Hashtable serverTable)
		{
			// A null query list or table returns without doing anything.
			if (wmiQueries == null) return;
				
			if (serverTable == null) return;

			foreach (string wmiQuery in wmiQueries)
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(
					scope, new ObjectQuery(wmiQuery));

				ManagementObjectCollection collectionObj = searcher.Get();

				foreach(ManagementObject ob in collectionObj)
				{
					// We could be querying the server with multiple options. We are using 
					// Hashtable to make sure we are not making multiple calls to fetch disk
					// properties.

					try
					{
						// If reading a property throws, this object's remaining properties are
						// skipped. Values already added stay in the table.
						foreach(PropertyData p in ob.Properties)
						{
							if(serverTable.Contains(p.Name))
							{
								// The stored value becomes a string: two disks named "C:" and "D:"
								// give "C:;D:". If the first value was null, the result starts
								// with ";".
								serverTable[p.Name] += ";" + p.Value;
							}
							else
							{
								serverTable.Add(p.Name, p.Value);
							}
						}
					}
					catch
					{ ; }
				}
				collectionObj.Dispose();
				searcher.Dispose();
			}
		}
	}
}
