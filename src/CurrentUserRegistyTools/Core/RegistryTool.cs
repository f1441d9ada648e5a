using Britevex.Diagnostic.Common.WindowsRegistry;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Threading.Tasks;

namespace CurrentUserRegistyTools.Core
{
	/// <summary>
	/// Class RegistryTool.-Proporciona operaciones fundamentales para la manipulación del registro de windows
	/// Implements the <see cref="Britevex.Diagnostic.Common.WindowsRegistry.IRegistry" />
	/// </summary>
	/// <seealso cref="Britevex.Diagnostic.Common.WindowsRegistry.IRegistry" />
	public class RegistryTool : IRegistry
	{
		/// <summary>
		/// Lee el registro de windows y devuelve el valor de una clave en una sub-llave
		/// </summary>
		/// <param name="rk">Registry Key:Clave de registro</param>
		/// <param name="subKey">sub key:Sub clave </param>
		/// <param name="KeyName">Registry Key to look up: Clave a buscar</param>
		/// <returns>regresa el valor de la clave solicitada</returns>
		public string Read(RegistryKey rk, string subKey, string KeyName)
		{
			// Any failure, including a missing value (GetValue returns null, so ToString throws),
			// yields null instead of an exception. The name is upper-cased to match how the
			// four-argument Write stores names.
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//Buscamos la subclave en la llave de registro especificada
				using (RegistryKey sk1 = rk.OpenSubKey(subKey))
				{
					//si no encontramos la syb clave salimos
					if (sk1 == null)
						return null;
					//regresamos el valor de la clave especificada
					return sk1.GetValue(KeyName.ToUpper()).ToString();
				}
			}
			catch (Exception e)
			{
				return null;
			}
		}

		/// <summary>
		/// Reads the values.
		/// </summary>
		/// <param name="rk">The rk.</param>
		/// <param name="subKey">The sub key.</param>
		/// <param name="KeyName">Name of the key.</param>
		/// <returns>List&lt;System.String&gt;.</returns>
		public List<string> ReadValues(RegistryKey rk, string subKey, string KeyName)
		{
			// The value must be a string array (multi-string), or the cast fails. A missing value
			// fails in ToList. Both errors are rethrown, while a missing subkey returns null.
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//Buscamos la subclave en la llave de registro especificada
				using (RegistryKey sk1 = rk.OpenSubKey(subKey))
				{
					//si no encontramos la syb clave salimos
					if (sk1 == null)
						return null;
					//regresamos el valor de la clave especificada
					return ((string[])sk1.GetValue(KeyName)).ToList();
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Reads the sub keys.
		/// </summary>
		/// <param name="rk">The rk.</param>
		/// <param name="subKey">The sub key.</param>
		/// <param name="KeyName">Name of the key.</param>
		/// <returns>List&lt;System.String&gt;.</returns>
		public List<string> ReadSubKeys(RegistryKey rk, string subKey, string KeyName)
		{
			// Parallel.ForEach adds from several threads, hence the concurrent bag. Its order is
			// unspecified, so the result is sorted before it is returned.
			ConcurrentBag<string> lstInstalled = new ConcurrentBag<string>();
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);

				using (RegistryKey rkTemp = rk.OpenSubKey(subKey))
				{

					// A missing subkey leaves rkTemp null, and the resulting exception reaches the
					// outer catch.
					Parallel.ForEach(rkTemp.GetSubKeyNames(), skName =>
					{
						using (RegistryKey sk = rkTemp.OpenSubKey(skName))
						{
							//agregamos el valor encontrado a nuestra lista temporal con el valor                               
							try
							{
								// Subkeys without KeyName throw on ToString and are skipped.
								// Duplicate values are kept.
								lstInstalled.Add(sk.GetValue(KeyName).ToString());
							}
							catch
							{
								//En caso de que el valor asociado a la llave que buscamos no exista en algun registo ignoramos el error
							}
						}
					});
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}

			//nuestra lista debe de estar ordenada
			return lstInstalled.OrderBy(p => p).ToList(); ;
		}

		/// <summary>
		/// Obtiene el value a partir de una clave
		/// </summary>
		/// <param name="rk">Registry Key:Uno de los valores RegistryKey - HKLM HKCU HKCR</param>
		/// <param name="subkey">The subkey.</param>
		/// <param name="KeyName">Key Name:Clave a comparar,por ejemplo DISPLAYNAME</param>
		/// <param name="KeyCompare">Key to compare,valor a comparar por ejemplo Microsoft</param>
		/// <param name="pattern">The pattern: Patron para la comparacion</param>
		/// <returns>System.String.</returns>
		public string GetValueFromSubKey(RegistryKey rk, string subkey, string KeyName, string KeyCompare, string pattern)
		{
			// Stays null when no subkey matches.
			string versionInstalled = null;

			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//obtenemos los key name de nuestra llave-Ejemplo {2105eca7-747b-4e4c-991d-1f79a4ab81df}
				using (RegistryKey rkTemp = rk.OpenSubKey(subkey))
				{
					//recorremos cada uno de los key name
					foreach (string skName in rkTemp.GetSubKeyNames())
					{//abrimos nuestro keyname o sub llave
						using (RegistryKey sk = rkTemp.OpenSubKey(skName))
						{
							// The first subkey in GetSubKeyNames order whose KeyCompare value
							// contains pattern wins. Contains is case-sensitive. Subkeys lacking
							// either value are skipped by the empty catch.
							try
							{   //realizamos la comparacion de la clave contra el 
								//patron de busqueda ejemplo si nuestra clave tiene la palaba Microsoft
								if (sk.GetValue(KeyCompare)
									.ToString()
									.Contains(pattern))
								{
									//extraemos el DISPLAYNAME
									versionInstalled = sk.GetValue(KeyName).ToString();
									//salimos del ciclo porque ya enconntramos nuestro valor
									break;
								}
							}
							catch
							{ //este valor no es valido simplemente lo omitimos
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return versionInstalled;
		}

		/// <summary>
		/// Escribe en el registro de windows
		/// </summary>
		/// <param name="rk">Registry Key:Llave de registro</param>
		/// <param name="subKey">sub key: Sub llave</param>
		/// <param name="KeyName">Key to write: Clave a escribir</param>
		/// <param name="Value">Value:Valor a escribir en la Clave Especificada</param>
		/// <returns>true si la operacion se realizo con exito false en caso de error</returns>
		public bool Write(RegistryKey rk, string subKey, string KeyName, object Value)
		{
			// CreateSubKey creates every missing key along subKey, so the write does not depend on
			// the path already existing. Value names are stored upper-cased.
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//Buscamos la subclave en la llave de registro especificada
				using (RegistryKey sk1 = rk.CreateSubKey(subKey))
				{
					//el registro no se pudo escribir salimos
					if (sk1 == null)
						return false;
					//Escribimos el valor especificado en la clave especificada
					sk1.SetValue(KeyName.ToUpper(), Value);
				}
				return true;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Writes the specified rk.
		/// </summary>
		/// <param name="rk">The rk.</param>
		/// <param name="subKey">The sub key.</param>
		/// <param name="KeyName">Name of the key.</param>
		/// <param name="Value">The value.</param>
		/// <param name="rs">The RegistrySecurity.</param>
		/// <param name="valueKind">Kind of the value.</param>
		/// <returns>System.Boolean.</returns>
		public bool Write(RegistryKey rk, string subKey, string KeyName, object Value, RegistrySecurity rs, RegistryValueKind valueKind)
		{
			// Unlike the other overload, KeyName is written exactly as given and the value kind is
			// explicit.
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);

				//Buscamos la subclave en la llave de registro especificada
				using (RegistryKey sk1 = rk.CreateSubKey(subKey, RegistryKeyPermissionCheck.Default, rs))
				{
					//el registro no se pudo escribir salimos
					if (sk1 == null)
						return false;
					//Escribimos el valor especificado en la clave especificada
					sk1.SetValue(KeyName, Value, valueKind);
				}
				return true;
			}
			catch (Exception ex)
			{
				//En caso de error lanzamos la exception, atraves de esta clase se pasara la traza
				//al codigo cliente
				throw ex;
			}
		}

		/// <summary>
		/// Elimina de la clave de registro especificada 
		/// </summary>
		/// <param name="rk">Registry key:Llave de registro</param>
		/// <param name="subKey">sub key:SubLlave</param>
		/// <param name="KeyName">Clave a eliminar</param>
		public bool DeleteKey(RegistryKey rk, string subKey, string KeyName)
		{
			// This removes a value, not a key. CreateSubKey is used because it returns a writable
			// key, and it also creates subKey if absent. DeleteValue throws when the value does
			// not exist.
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//Buscamos la subclave en la llave de registro especificada
				using (RegistryKey sk1 = rk.CreateSubKey(subKey))
				{
					//la sub llave de registro no se pudo abrir salimos
					if (sk1 == null)
						return false;
					//Eliminamos la clave en la subllave de registro
					sk1.DeleteValue(KeyName);
				}
				return true;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Deletes the sub key.
		/// </summary>
		/// <param name="rk">The HK.</param>
		/// <param name="subKey">The sub key.</param>
		/// <returns>bool.</returns>
		public bool DeleteSubKeyTree(RegistryKey rk, string subKey)
		{
			// DeleteSubKeyTree throws on an absent key, so existence is checked first. An absent
			// key still returns true.
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//Buscamos la subclave en la llave de registro especificada
				using (RegistryKey sk1 = rk.OpenSubKey(subKey))
				{
					//si la sub llave de registro existe la eliminamos
					if (sk1 != null)
						rk.DeleteSubKeyTree(subKey);
				}
				return true;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}


		/// <summary>
		/// Verifica si existe una llave en el registro
		/// </summary>
		/// <param name="rk">Registry Key:Llave de registro</param>
		/// <param name="sk">sub key:Sub llave</param>
		/// <param name="value">The value: Valor a comparar</param>
		/// <returns></returns>
		public bool RegistryValueExists(RegistryKey rk, string sk, string value)
		{

			// A value counts as present only when GetValue returns non-null. Any exception reports
			// false.
			bool bRet = false;
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//abrimos la subclave
				using (RegistryKey subKey = rk.OpenSubKey(sk))

					if (subKey != null)
						if (subKey.GetValue(value, null) != null)
							bRet = true;//este valor existe

				return bRet;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Agrega un usuario en el registro como usuario con control total de la llave
		/// </summary>
		/// <param name="rk">Registry Key:Llave de registro</param>
		/// <param name="subKey">Sub Key:Sub Llave</param>
		/// <param name="user">The user: Usuario a agregar en el acceso a la sub llave</param>
		/// <returns>System.Boolean</returns>
		public bool AddRegistrySecurity(RegistryKey rk, string subKey, string user)
		{
			bool bRet = false;
			// ChangePermissions and ReadKey are the rights needed to read and replace the ACL.
			// ContainerInherit makes the rule apply to subkeys as well. A missing subkey throws.
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//Buscamos la subclave en la llave de registro especificada
				using (RegistryKey sk1 = rk.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions | RegistryRights.ReadKey))
				{
					// Get a ACL reflecting the current state of the registry key security.
					RegistrySecurity racl = sk1.GetAccessControl();
					// Add the RegistryAccessRule to the security settings. 
					racl.AddAccessRule(new RegistryAccessRule(
						user,
						RegistryRights.FullControl,
						InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
					// Set the new access settings.
					sk1.SetAccessControl(racl);

					bRet = true;
				}
			}
			catch (Exception ex)
			{
				//En caso de error lanzamos la exception, atraves de esta clase se pasara la traza
				//al codigo cliente
				throw ex;
			}

			return bRet;
		}
		public List<string> GetValueNames(string subkey)
		{
			try
			{
				// This always reads under HKEY_LOCAL_MACHINE. A missing subkey or denied access
				// yields an empty list.
				var lst = GetRegistryVersion(Registry.LocalMachine).OpenSubKey(subkey).GetValueNames();
				var resultado = new List<string>();
				resultado.AddRange(lst);
				return resultado;
			}
			catch (Exception e)
			{
				return new List<string>();
			}
		}

		/// <summary>
		/// Obtiene la version de registro <see cref="RegistryKey"/>
		/// </summary>
		/// <param name="reg">The reg.</param>
		/// <returns>RegistryKey.</returns>
		public RegistryKey GetRegistryVersion(RegistryKey reg)
		{
			try
			{
				// Only the root hive keys are matched by name. Any other key, or any key in a
				// 64-bit process, is returned unchanged. A 32-bit process gets the 64-bit view, so
				// it reaches the same keys a 64-bit process would instead of the redirected 32-bit
				// view.
				switch (reg.Name)
				{
					case "HKEY_CLASSES_ROOT":
						if (!Environment.Is64BitProcess)
							reg = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
						break;

					case "HKEY_CURRENT_USER":
						if (!Environment.Is64BitProcess)
							reg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
						break;

					case "HKEY_LOCAL_MACHINE":
						if (!Environment.Is64BitProcess)
							reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
						break;

					case "HKEY_USERS":

						if (!Environment.Is64BitProcess)
							reg = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64);
						break;

					case "HKEY_CURRENT_CONFIG":

						if (!Environment.Is64BitProcess)
							reg = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, RegistryView.Registry64);
						break;

				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return reg;
		}

		///<summary>
		///Verifica si existe una llave de registro
		///</summary>
		/// <param name="rk">The rk.</param>
		/// <param name="sk">The sk.</param>
		/// <returns>bool.</returns>
		public bool RegistrySubKeyExists(RegistryKey rk, string sk)
		{
			// The key is opened writable, so a key that exists but denies write access throws
			// instead of returning false.
			bool b = false;
			try
			{
				//Establecemos para sistemas de 64 bits el registro en 64 bist
				rk = GetRegistryVersion(rk);
				//abrimos la subclave
				using (RegistryKey subKey = rk.OpenSubKey(sk, true))

					if (subKey == null)
						return false;
				b = true;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return b;
		}
	}
}
