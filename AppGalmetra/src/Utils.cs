/*
 * Keeps local database tables in step with two kinds of source, and also serves helpers used by
 * phone-facing pages. From each configured telephony cluster it reads devices, device pools,
 * calling search spaces, end users and user-device links through AXL commands. From each LDAP data
 * source it reads users and photos, either through a database procedure or by a direct directory
 * search. The AXL imports and the newer LDAP import load the stored rows keyed by id, insert or
 * update whatever the source returns, note the ids they saw, then delete stored ids they did not
 * see. Names and filter values get reversed keypad codes through encodeT9, and the remaining
 * methods check licenses and write XML responses to phones; run timing is shared through static
 * Configuration fields.
 */
using AVVID.AXL;
using System;
using System.DirectoryServices;
using System.IO;
using System.Data;
using Shared.Licensing;
using Shared.Web;
using AVVID.XML;
using System.Data.SqlClient;
using System.Globalization;
using Shared.IO;
using System.Threading;
using System.Collections;
using DBTools = Shared.DB.DBTools;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Diagnostics;
using App_Galmetra.DataModel;

namespace App_Galmetra
{
    // helper methods for the whole import function
    public class Utils
    {

        #region CUCM Import

        /// <summary>
        /// Entry point for the device import. Unless force is set, it returns when the hour setting
        /// is 1000, or when fewer hours than that setting have passed since
        /// Configuration.lastRefreshCMData. Example: with a setting of 24 and a last run 10 hours
        /// ago, nothing happens. When async is true, the parameterless overload runs on a new
        /// thread and this call returns at once; otherwise it runs on the caller's thread.
        /// </summary>
        public static void refreshCMData(bool force, bool async)
        {
            if (!force)
            {
                // if the refresh is disabled or upper limit not yet reached not to execute
                if (Configuration.refreshCMDataHours == 1000)
                {
                    return;
                }
                // Configuration.lastRefreshCMData is written by the run itself as its first step,
                // not here, so a forced run also restarts the interval.
                System.TimeSpan refreshTime = DateTime.Now.Subtract(Configuration.lastRefreshCMData);
                if (refreshTime.TotalHours < Configuration.refreshCMDataHours)
                {
                    return;
                }
            }
            if (async)
            {
                // The method group binds to the parameterless overload, which matches ThreadStart.
                // The thread is not joined, and its failures are only logged inside that overload.
                Thread thread = new Thread(Utils.refreshCMData);
                thread.Start();
            }
            else
            {
                refreshCMData();
            }
        }

        /// <summary>
        /// Full sync run. It loads every stored device, pool and calling search space into
        /// pkid-keyed tables, then walks clusters 1 to 20, inserting or updating what each cluster
        /// returns and noting each pkid it sees. Finally it deletes stored rows whose pkid was
        /// never seen. The three id lists hold pkids already wrapped in single quotes, because they
        /// are later joined with commas into the delete calls.
        /// </summary>
        public static void refreshCMData()
        {
            Configuration.logger.LogStatus("refreshCMData started");
            try
            {
                // Stamped before any work, so a run that fails midway still counts as done for the
                // interval check.
                Configuration.lastRefreshCMData = DateTime.Now;

                ArrayList deviceIds = new ArrayList();
                ArrayList devicePoolsIds = new ArrayList();
                ArrayList cssIds = new ArrayList();

                // These tables also gain entries for items inserted during the run. A pkid
                // returned by two clusters is therefore inserted once and only compared the second
                // time.
                Hashtable existingDevices = getExistingDevices(deviceIds);
                Hashtable existingDevicePools = getExistingDevicePools(devicePoolsIds);
                Hashtable existingCallingSearchSpaces = getExistingCallingSearchSpaces(cssIds);


                // A cluster number with no stored site row is skipped with continue, so gaps in
                // the numbering are allowed here; the user refresh stops at the first gap instead.
                for (int clusterNumber = 1; clusterNumber <= 20; clusterNumber++)
                {
                    App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable cucmSiteDetails = CUCMSiteDetailsDb.get(new SqlParameter[] { new SqlParameter("@clusterNumber", clusterNumber) });


                    if (cucmSiteDetails.Rows.Count == 0)
                    {
                        continue;
                    }
                    // The connection is built from the first site row of the cluster. The stored
                    // version number is passed as it is and also as boolean flags tested against
                    // 5, 6 or higher, 2 and 10.
                    AVVID.AXL.AXLContext context = new AVVID.AXL.AXLContext(new string[]{cucmSiteDetails[0].address }, cucmSiteDetails[0].userName, cucmSiteDetails[0].password, Configuration.logger, cucmSiteDetails[0].cucmVersion == 5, cucmSiteDetails[0].cucmVersion >= 6, cucmSiteDetails[0].cucmVersion == 2, cucmSiteDetails[0].cucmVersion == 10, cucmSiteDetails[0].cucmVersion);

                    string queryPage = "";
                    // Seventeen device queries run per cluster. Pages 0 to 15 are sent as one
                    // uppercase hex digit, "0" to "F", for example page 11 becomes "B", and page
                    // 16 is sent as the literal "16". A send failure is not caught per page, so it
                    // ends the whole run and skips the deletion sweeps.
                    for (int page = 0; page < 17; page++)
                    {
                        if (page == 16)
                            queryPage = "16";
                        else
                            queryPage = page.ToString("X1");
                        // get the devices for the cluster
                        // Get the GetDeviceCommand instance
                        GetDeviceCommand getDeviceCommand = new GetDeviceCommand(context, queryPage);
                        // send the command to the CUCM cluster
                        string response = getDeviceCommand.send();
                        // The parser gets the same version flags as the context (equal to 5, and 6
                        // or higher) so that it reads the response in the matching shape.
                        Device[] devices = GetDeviceCommand.parseResponse(response, cucmSiteDetails[0].cucmVersion == 5, cucmSiteDetails[0].cucmVersion >= 6);
                        // loop through the devices and store them
                        if (devices.Length != 0)
                        {
                            foreach (AVVID.AXL.Device device in devices)
                            {
                                // The id is recorded as seen even when its insert or update
                                // throws, so a stored device is not deleted at the end of this run.
                                deviceIds.Add("'" + device.pkid.ToString() + "'" );
                                try
                                {
                                    // A pkid not yet in the table is inserted and added to the
                                    // table. A known pkid is updated only when EqualsDevice
                                    // reports a difference from the stored copy, so unchanged
                                    // devices cost no write.
                                    if (!existingDevices.ContainsKey(device.pkid))
                                    {
                                        existingDevices[device.pkid] = device;
                                        DeviceDb.insertDeviceData(device.pkid, device.name, device.description, device.tkModel.ToString(), device.fkDevicePool, device.fkCallingSearchSpace, clusterNumber);
                                    }
                                    else
                                    {
                                        AVVID.AXL.Device checkDevice = existingDevices[device.pkid] as Device;
                                        if (!device.EqualsDevice(checkDevice))
                                        {
                                            DeviceDb.updateDeviceData(device.pkid, device.name, device.description, device.tkModel.ToString(), device.fkDevicePool, device.fkCallingSearchSpace, clusterNumber);
                                        }
                                    }

                                }
                                catch (SqlException ex)
                                {
                                    // A failed insert or update is logged and the loop moves on to
                                    // the next device.
                                    Configuration.logger.LogError(ex.ToString());
                                }
                            }
                        }
                    }

                    // get the device pools
                    GetDevicePoolCommand getDevicePoolCommand = new GetDevicePoolCommand(context);
                    string devicePoolResponse = getDevicePoolCommand.send();

                    // Unlike the device parser, this one gets a single flag that is true for
                    // version 5 or any version from 6 up.
                    AVVID.AXL.DevicePool[] devicePools = GetDevicePoolCommand.parseResponse(devicePoolResponse, cucmSiteDetails[0].cucmVersion == 5 || cucmSiteDetails[0].cucmVersion >= 6);
                    foreach (AVVID.AXL.DevicePool devicePool in devicePools)
                    {
                        try
                        {
                            // A known pool is rewritten when its name or fkRegion differs from the
                            // stored copy; the update itself writes only pkid, name and cluster
                            // number.
                            if (!existingDevicePools.ContainsKey(devicePool.pkid))
                            {
                                existingDevicePools[devicePool.pkid] = devicePool;
                                DevicePoolDb.insert(devicePool.pkid, devicePool.name, clusterNumber);
                            }
                            else
                            {
                                AVVID.AXL.DevicePool checkDevicePool = existingDevicePools[devicePool.pkid] as DevicePool;
                                if (checkDevicePool == null || devicePool.pkid != checkDevicePool.pkid || devicePool.name != checkDevicePool.name || devicePool.fkRegion != checkDevicePool.fkRegion)
                                {
                                    DevicePoolDb.update(devicePool.pkid, devicePool.name, clusterNumber);
                                }
                            }
                            // The pool pkid is recorded only after its insert or update succeeds.
                            // A pool whose write throws therefore counts as not seen and, if it
                            // was already stored, is deleted at the end of the run.
                            devicePoolsIds.Add("'" + devicePool.pkid.ToString() + "'" );

                        }
                        catch (SqlException ex)
                        {
                            Configuration.logger.LogError(ex.ToString());
                        }

                    }

                    // get the calling search spaces
                    GetCSSCommand getCSSCommand = new GetCSSCommand(context);
                    string getCSSResponse = getCSSCommand.send();
                    // Calling search spaces come from one query per cluster with no paging, unlike
                    // devices.
                    AVVID.AXL.CSS[] CSSs = GetCSSCommand.parseResponse(getCSSResponse);
                    foreach (AVVID.AXL.CSS css in CSSs)
                    {
                        try
                        {
                            if (!existingCallingSearchSpaces.ContainsKey(css.pkid))
                            {
                                existingCallingSearchSpaces[css.pkid] = css;
                                CallingSearchSpaceDb.insert(css.pkid, css.name, clusterNumber);
                            }
                            else
                            {
                                AVVID.AXL.CSS checkCSS = existingCallingSearchSpaces[css.pkid] as AVVID.AXL.CSS;
                                // A known space is rewritten when its name or description differs
                                // from the stored copy; the update stores only pkid, name and
                                // cluster.
                                if (checkCSS == null || checkCSS.pkid != css.pkid || checkCSS.name != css.name || checkCSS.description != css.description)
                                {
                                    CallingSearchSpaceDb.update(css.pkid, css.name, clusterNumber);
                                }
                            }
                            // As with pools, the id is recorded only after the write succeeds,
                            // inside the try.
                            cssIds.Add("'" + css.pkid.ToString() + "'");
                        }
                        catch (SqlException excSql)
                        {
                            Configuration.logger.LogError(excSql.ToString());
                        }

                    }

                }

                // Stale-row sweep: every pkid in existingDevices that is missing from deviceIds is
                // quoted and gathered. Example: stored A, B and C with only A and C seen gives
                // "'B'". Devices inserted during this run are always in deviceIds too, so only
                // rows absent from every cluster are removed.
                ArrayList prevDeviceIds = new ArrayList();
                foreach (object deviceId in existingDevices.Keys)
                {
                    // ArrayList.Contains is a linear scan, so the cost of this sweep grows with
                    // the stored count times the seen count.
                    if (deviceIds.Contains("'" + deviceId.ToString() + "'" ) == false)
                    {
                        prevDeviceIds.Add("'" + deviceId.ToString() + "'" );
                    }
                }
                // The join gives one comma-separated string of quoted pkids, such as "'a', 'b'",
                // which the delete method receives as is. Nothing is deleted when the list is
                // empty.
                string[] prevIdsArray = (string[])prevDeviceIds.ToArray(typeof(string));
                if (prevIdsArray.Length != 0)
                {
                    DeviceDb.delete(String.Join(", ", prevIdsArray));
                }

                // The same list variable is reused for pools and then for calling search spaces;
                // each sweep starts from a fresh list.
                prevDeviceIds = new ArrayList();
                foreach(object devicePoolId in existingDevicePools.Keys)
                {
                    if (devicePoolsIds.Contains("'" + devicePoolId.ToString() + "'" ) == false)
                    {
                        prevDeviceIds.Add("'" + devicePoolId.ToString() + "'" );
                    }
                }
                prevIdsArray = (string[])prevDeviceIds.ToArray(typeof(string));
                if (prevIdsArray.Length != 0)
                {
                    DevicePoolDb.delete(String.Join(", ", prevIdsArray ));
                }

                prevDeviceIds = new ArrayList();
                foreach (object cssId in existingCallingSearchSpaces.Keys)
                {
                    if (cssIds.Contains("'" + cssId.ToString() + "'" ) == false)
                    {
                        prevDeviceIds.Add("'" + cssId.ToString() + "'");
                    }
                }
                prevIdsArray = (string[])prevDeviceIds.ToArray(typeof(string));
                if (prevIdsArray.Length != 0)
                {
                    CallingSearchSpaceDb.delete(String.Join(", ", prevIdsArray));
                }

            }
            catch (Exception ex)
            {
                // Any exception not caught per item lands here, such as a failed send to a
                // cluster. The three deletion sweeps are then skipped, so stored rows are kept
                // rather than removed on partial data.
                Configuration.logger.LogError(ex);
            }
            Configuration.logger.LogStatus("refreshCMData ended");
        }


        /// <summary>
        /// gets the already known devices to avoid duplicates
        /// </summary>
        private static Hashtable getExistingDevices(ArrayList deviceIds)
        {
            // Rebuilds each stored device row as an AXL Device, keyed by the row's pkid, so that
            // EqualsDevice can compare it with the fetched devices.
            Hashtable ht = new Hashtable();
            DeviceDs.DeviceDataTable devices = DeviceDb.get();
            for (int i = 0; i < devices.Count; i++)
            {
                Guid css = Guid.Empty;
                if (devices[i].callingSearchSpaceFk != Guid.Empty)
                { 
                    css = devices[i].callingSearchSpaceFk;
                }

                Guid devicePool = Guid.Empty;
                if (devices[i].devicePoolFk != Guid.Empty)
                {
                    devicePool = devices[i].devicePoolFk;
                }

                String description = null;
                if (devices[i].description != null)
                {
                    description = devices[i].description;
                }

                // The model is stored as text. A value that does not parse as an integer becomes 0
                // and the load carries on.
                int model = 0;
                try
                {
                    model = int.Parse(devices[i].model);
                }
                catch (Exception)
                {
                }

                ht[devices[i].pkid] = new Device(devices[i].pkid, css, devicePool, model, 1, 0, devices[i].name, description);

            }
            return ht;
        }

        /// <summary>
        /// gets the already known device pools so that duplicates are avoided
        /// </summary>
        private static Hashtable getExistingDevicePools(ArrayList devicePoolsIds)
        {
            Hashtable ht = new Hashtable();
            DevicePoolDs.DevicePoolDataTable devicePools = DevicePoolDb.get();
            for (int i = 0; i < devicePools.Count; i++)
            {
                // Pools are keyed by pkid; only pkid and name come from the stored row.
                ht[devicePools[i].pkid] = new DevicePool(devicePools[i].pkid, devicePools[i].name, Guid.Empty);
            }
            return ht;
        }

        /// <summary>
        /// gets the already known calling search spaces so that duplicates are avoided
        /// </summary>
        /// <returns>the calling search spaces</returns>
        private static Hashtable getExistingCallingSearchSpaces(ArrayList cssIds)
        {
            Hashtable ht = new Hashtable();
            CallingSearchSpaceDs.CallingSearchSpaceDataTable callingSearchSpaces = CallingSearchSpaceDb.get();
            for (int i = 0; i < callingSearchSpaces.Count; i++)
            {
                // Each stored space becomes a CSS object keyed by pkid; only pkid and name come
                // from the stored row.
                ht[callingSearchSpaces[i].pkid] = new AVVID.AXL.CSS(callingSearchSpaces[i].pkid, callingSearchSpaces[i].name, "");
            }
            return ht;
        }

        /// <summary>
        /// Name-keyed cache: returns the Guid stored under the pool name. On a miss it creates a
        /// new Guid, caches it under the name and inserts a pool row for the cluster. The table
        /// must hold Guid values keyed by name, not the pkid-keyed objects built by
        /// getExistingDevicePools, or the cast throws.
        /// </summary>
        private static Guid getDevicePoolGuid(Hashtable devicePools, string devicePoolName, int clusterNumber)
        {
            if (devicePools.ContainsKey(devicePoolName))
            {
                return (Guid)devicePools[devicePoolName];
            }
            else
            {
                Guid devicePoolGuid = System.Guid.NewGuid();
                devicePools[devicePoolName] = devicePoolGuid;
                DevicePoolDb.insert(devicePoolGuid, devicePoolName, clusterNumber);
                return devicePoolGuid;
            }
        }

        /// <summary>
        /// Same name-to-Guid lookup for calling search spaces. A miss creates a fresh Guid, stores
        /// it in the table and inserts a row for the cluster, so later calls with the same name
        /// reuse that Guid.
        /// </summary>
        private static Guid getCallingSearchSpaceGuid(Hashtable callinsSearchSpaces, string callinsSearchSpaceName, int clusterNumber)
        {
            if (callinsSearchSpaces.ContainsKey(callinsSearchSpaceName))
            {
                return (Guid)callinsSearchSpaces[callinsSearchSpaceName];
            }
            else
            {
                Guid cssGuid = System.Guid.NewGuid();
                callinsSearchSpaces[callinsSearchSpaceName] = cssGuid;
                CallingSearchSpaceDb.insert(cssGuid, callinsSearchSpaceName, clusterNumber);
                return cssGuid;
            }
        }

        #endregion

        #region User DB Maintanence

        /// <summary>
        /// Gate for the cluster user import. It follows refreshCMData but uses refreshUsersHours
        /// and lastRefreshUsers, which both LDAP imports also read and write, so a run of any of
        /// them can postpone the others.
        /// </summary>
        public static void refreshUsers(bool force, bool async)
        {
            if (!force)
            {
                // if the refresh is disabled or upper limit not yet reached not to execute
                if (Configuration.refreshUsersHours == 1000)
                {
                    return;
                }
                System.TimeSpan refreshTime = DateTime.Now.Subtract(Configuration.lastRefreshUsers);
                if (refreshTime.TotalHours < Configuration.refreshUsersHours)
                {
                    return;
                }
            }
            if (async)
            {
                // Binds to the private parameterless refreshUsers overload, which matches
                // ThreadStart.
                Thread thread = new Thread(Utils.refreshUsers);
                thread.Start();
            }
            else
            {
                refreshUsers();
            }

        }

        /// <summary>
        /// according to the config, it will check if a certain number should be shown
        /// </summary>
        /// <param name="column"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        private static bool isUserPhoneColumnEmpty(string column, EndUser user)
        {
            // Maps a configured column name to the matching EndUser field and reports whether that
            // field is an empty string. Any name not listed returns true, so an unknown configured
            // column makes every user fail the phone test.
            switch (column)
            {
                case "mobile":
                    return user.mobile == "";
                case "homePhone":
                    return user.homePhone == "";
                case "ipPhone":
                    return user.ipPhone == "";
                case "pager":
                    return user.pager == "";
                case "facsimileTelephoneNumber":
                    return user.facsimileTelephoneNumber == "";
                case "telephoneNumber":
                    return user.telephoneNumber == ""; ;
                default:
                    return true;
            }
        }

        /// <summary>
        /// check if the user has valid phone numbers
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        private static bool PhoneNumbersNotEmpty(EndUser user)
        {
            // check the configured numbers from the screen
            if (Configuration.onlyAddUsersWithConfiguredNumbers)
            {
                // Each configured column must be non-empty; the literal string "null" marks a
                // column slot as unused. With all three slots set to "null", the result stays true
                // and every user passes.
                Boolean notEmpty = true;
                if (Configuration.officePhoneColumn != "null")
                {
                    notEmpty = notEmpty && !isUserPhoneColumnEmpty(Configuration.officePhoneColumn, user);                    
                }
                if (Configuration.mobilePhoneColumn != "null")
                {
                    notEmpty = notEmpty && !isUserPhoneColumnEmpty(Configuration.mobilePhoneColumn, user);                    
                }
                if (Configuration.otherPhoneColumn != "null")
                {
                    notEmpty = notEmpty && !isUserPhoneColumnEmpty(Configuration.otherPhoneColumn, user);
                }
                return notEmpty;
            } 
            else
            {
                // check if any number available
                return user.telephoneNumber != "" || user.mobile != "" || user.homePhone != "" || user.ipPhone != "" || user.facsimileTelephoneNumber != "" || user.pager != "";
            }
        }

        /// <summary>
        /// Imports end users and their device links from each cluster. Users come in 256 pages;
        /// each is updated or inserted, given keypad codes and recorded, while users with no usable
        /// number are deleted. Device maps follow in 16 pages per cluster. Stored users not seen
        /// are removed only when every user page was read; stale device maps are removed whenever
        /// the run reaches that step.
        /// </summary>
        private static void refreshUsers()
        {
            Configuration.logger.LogStatus("refreshUsers started");
            try
            {
                // Set at the start as well, so that pages asking while this run goes on start no other run.
                Configuration.lastRefreshUsers = DateTime.Now;

                ArrayList userIDs = new ArrayList();
                ArrayList userDeviceMapIDs = new ArrayList();
                // Users are deleted at the end only when every user page was read.
                bool allUserPagesRead = true;

                // load the user information present in DB
                Hashtable existingUsers = getExistingLdapUsers();
                Hashtable existingEndUserDeviceMaps = getExistingEndUserDeviceMaps();



                // Stops at the first cluster number with no site row, so clusters must be numbered
                // without gaps for later ones to be read.
                for (int clusterNumber = 1; clusterNumber <= 20; clusterNumber++)
                {
                    App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable cucmSiteDetails = CUCMSiteDetailsDb.get(new SqlParameter[] { new SqlParameter("@clusterNumber", clusterNumber) });

                    if (cucmSiteDetails.Rows.Count == 0)
                    {
                        break;
                    }
                    // Built from the first site row of the cluster, with flags derived from its
                    // stored version as in the device import.
                    AVVID.AXL.AXLContext context = new AVVID.AXL.AXLContext(new string[]{cucmSiteDetails[0].address }, cucmSiteDetails[0].userName, cucmSiteDetails[0].password, Configuration.logger, cucmSiteDetails[0].cucmVersion == 5, (cucmSiteDetails[0].cucmVersion >= 6), cucmSiteDetails[0].cucmVersion == 2, cucmSiteDetails[0].cucmVersion == 10, 10);


                    // Sends 256 queries per cluster, each page number as two lowercase hex digits:
                    // page 0 is "00", page 10 is "0a", page 255 is "ff".
                    for (int page = 0; page < 256; page++)
                    {
                        String queryPage = page.ToString("X2").ToLower();

                        // get the users for the cluster
                        // Get the GetEndUsersCommand instance
                        try
                        {
                            GetEndUsersCommand getUserCommand = new GetEndUsersCommand(context, queryPage);
                            // send the command to the CUCM cluster
                            string response = getUserCommand.send();
                            EndUser[] users = GetEndUsersCommand.parseResponse(response);
                            // loop through the users and store them
                            if (users.Length != 0)
                            {
                                foreach (EndUser user in users)
                                {
                                    // updateUserData returns the number of rows it changed. A
                                    // result of 0 means the user is not stored yet, and the user
                                    // is then inserted only if it has a usable number.
                                    try
                                    {
                                        // check if existing user, insert otherwise
                                        if (LdapUsersDb.updateUserData(user, clusterNumber) == 0 && PhoneNumbersNotEmpty(user))
                                        {
                                            // new user - insert otherwise
                                            LdapUsersDb.insertUserData(user, clusterNumber);
                                        }

                                        // A user who passes is given keypad codes and written a
                                        // second time so the codes are saved, and its guid is
                                        // recorded in quoted form for the sweep. A user who fails
                                        // is deleted at once and not recorded.
                                        if (PhoneNumbersNotEmpty(user))
                                        {
                                            calculateUserCodes(user);
                                            LdapUsersDb.updateUserData(user, clusterNumber);
                                            userIDs.Add("'" + user.user_guid.ToString() + "'" );
                                        }
                                        // if no phone number is left then remove user altogether
                                        else
                                        {
                                            LdapUsersDb.delete(string.Format("'{0}'", user.user_guid));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure on one user is logged and the page continues.
                                        // That user's guid is not recorded, so a stored user whose
                                        // write fails counts as missing in the sweep.
                                        Configuration.logger.LogError(ex.ToString());
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed page (send or parse) is logged and clears allUserPagesRead,
                            // which skips the user sweep; the remaining pages still run.
                            Configuration.logger.LogError(ex);
                            allUserPagesRead = false;
                        }

                    }
                    // Runs once the cluster's user pages are done, before its device maps are
                    // read.
                    CUCMSiteDetailsDb.updateClusterUserCount(clusterNumber);

                    // Sixteen device-map queries, sent as one lowercase hex digit, "0" to "f".
                    // This loop has no try/catch, so one failure aborts the run and skips both
                    // deletion steps.
                    for (int page = 0; page < 16; page++)
                    {
                        // For example, page 10 gives "a" and page 15 gives "f".
                        String queryPage = page.ToString("X1").ToLower();

                        // Get the GetEndUserDeviceMapCommand instance
                        GetEndUserDeviceMapCommand getEndUserDeviceMapCommand = new GetEndUserDeviceMapCommand(context, queryPage);
                        // send the command to the CUCM cluster
                        string response = getEndUserDeviceMapCommand.send();
                        EndUserDeviceMap[] endUserDeviceMaps = GetEndUserDeviceMapCommand.parseResponse(response);
                        // loop through the endUserDeviceMaps and store them
                        if (endUserDeviceMaps.Length != 0)
                        {
                            foreach (EndUserDeviceMap endUserDeviceMap in endUserDeviceMaps)
                            {
                                // Same update-then-insert pattern: a zero row count from the
                                // update means the map is new. Every map pkid is recorded, whether
                                // it was inserted or updated.
                                if (EndUserDeviceMapDb.updateEndUserDeviceMap(endUserDeviceMap.pkid, endUserDeviceMap.fkEndUser, endUserDeviceMap.fkDevice) == 0)
                                {
                                    EndUserDeviceMapDb.insertEndUserDeviceMap(endUserDeviceMap.pkid, endUserDeviceMap.fkEndUser, endUserDeviceMap.fkDevice);
                                }
                                userDeviceMapIDs.Add("'" + endUserDeviceMap.pkid.ToString() + "'" );

                            }
                        }
                    }
                }
                
                // Delete record for users that no longer exist
                ArrayList prevUserIds = new ArrayList();
                // Stale users are stored guids not recorded in this run. Both sides turn the guid
                // to text the same way, so the quoted forms match.
                foreach (object userId in existingUsers.Keys)
                {
                    if (userIDs.Contains("'" + userId.ToString() + "'" ) == false)
                    {
                        prevUserIds.Add("'" + userId.ToString() + "'" );
                    }
                }
                string[] prevIdsArray = (string[])prevUserIds.ToArray(typeof(string));
                // Deletion is skipped when any user page failed, so a partial read does not remove
                // users that simply were not fetched.
                if (prevIdsArray.Length != 0 && allUserPagesRead)
                {
                    LdapUsersDb.delete(String.Join(", ", prevIdsArray));
                }

                // delete endUser device maps that no longer exist
                prevUserIds = new ArrayList();
                foreach (object userDeviceMapId in existingEndUserDeviceMaps.Keys)
                {
                    if (userDeviceMapIDs.Contains("'" + userDeviceMapId.ToString() + "'" ) == false)
                    {
                        prevUserIds.Add("'" + userDeviceMapId.ToString() + "'" );
                    }
                }
                prevIdsArray = (string[])prevUserIds.ToArray(typeof(string));
                if (prevIdsArray.Length != 0)
                {
                    EndUserDeviceMapDb.delete(String.Join(", ", prevIdsArray));
                }
                // lastRefreshUsers is set again once the run completes.
                Configuration.lastRefreshUsers = DateTime.Now;


            }
            catch (Exception ex)
            {
                // A device-map send failure or any other uncaught error ends up here. Both sweeps
                // and the final timestamp are skipped, but the timestamp set at the start still
                // stands.
                Configuration.logger.LogError(ex);
            }
            Configuration.logger.LogStatus("refreshUsers ended");
        }

        /// <summary>
        /// gets the already known users
        /// </summary>
        /// <returns>the existing users</returns>
        private static Hashtable getExistingLdapUsers()
        {
            // CSS objects serve only as holders keyed by user_guid; the sweep in refreshUsers
            // reads only the keys.
            Hashtable ht = new Hashtable();
            App_Galmetra.DataModel.LdapUsersDs.LdapUsersDataTable users = LdapUsersDb.get();
            for (int i = 0; i < users.Count; i++)
            {
                ht[users[i].user_guid] = new AVVID.AXL.CSS(users[i].user_guid, users[i].sn, "");
            }
            return ht;
        }

        /// <summary>
        /// gets the already known endUserDeviceMaps
        /// </summary>
        /// <returns>the endUserDeviceMaps</returns>
        private static Hashtable getExistingEndUserDeviceMaps()
        {
            Hashtable ht = new Hashtable();
            App_Galmetra.DataModel.EndUserDeviceMapDs.EndUserDeviceMapDataTable endUserDeviceMaps = EndUserDeviceMapDb.get();
            for (int i = 0; i < endUserDeviceMaps.Count; i++)
            {

                // Only the keys, the map pkids, are read later; the fkEndUser text is kept as the
                // object's name.
                ht[endUserDeviceMaps[i].pkid] = new AVVID.AXL.CSS(endUserDeviceMaps[i].pkid, endUserDeviceMaps[i].fkEndUser.ToString(), "");
            }
            return ht;
        }

        /// <summary>
        /// Writes keypad codes for the given name and the surname, and for the filter value read
        /// from UsersV by the upper-case guid string when a filter column is configured. Each code
        /// keeps the last nine digits of encodeT9's reversed output, which are the first nine
        /// characters of the text; nine digits always fit in an int. Example: "Smith" encodes to
        /// "48467" and is stored as 48467. Empty text leaves the code unchanged.
        /// </summary>
        private static void calculateUserCodes(EndUser user)
        {
            string firstNameCode = "";
            string lastNameCode = "";
            string filterCode = "";

            if (user.givenName.Length != 0)
            {
                firstNameCode = encodeT9(user.givenName);
                if (firstNameCode.Length != 0)
                {
                    int length = firstNameCode.Length > 9 ? 9 : firstNameCode.Length;
                    // For an eleven-letter name such as "Christopher", the encoded string
                    // "73476874742" is cut to its last nine digits, "476874742", which is the code
                    // of "Christoph".
                    user.firstNameCode = int.Parse(firstNameCode.Substring(firstNameCode.Length - length, length));
                }
            }
            if (user.sn.Length != 0)
            {
                lastNameCode = encodeT9(user.sn);
                if (lastNameCode.Length != 0)
                {
                    int length = lastNameCode.Length > 9 ? 9 : lastNameCode.Length;
                    user.lastNameCode = int.Parse(lastNameCode.Substring(lastNameCode.Length - length, length));
                }
            }
            if (Configuration.filterColumn != "")
            {
                // UsersVDb.getById is expected to return a row for this guid; the filter text in
                // that row is encoded the same way as the names.
                UsersVDs.UsersVRow bdUsersVRow = UsersVDb.getById(user.user_guid.ToString().ToUpper());
                if (bdUsersVRow.filter.Length != 0)
                {
                    filterCode = encodeT9(bdUsersVRow.filter);
                    if (filterCode.Length != 0)
                    {
                        int length = filterCode.Length > 9 ? 9 : filterCode.Length;
                        user.filterCode = int.Parse(filterCode.Substring(filterCode.Length - length, length));
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Gate for the older LDAP import, which goes through a database procedure. It shares
        /// refreshUsersHours and lastRefreshUsers with refreshUsers. The timestamp is written here
        /// after the run, or as soon as the thread is launched when async is true.
        /// </summary>
        public static void updateDirectoriesLdap(bool force, bool async)
        {
            if (!force)
            {
                // if the refresh is disabled or upper limit not yet reached not to execute
                if (Configuration.refreshUsersHours == 1000)
                {
                    return;
                }
                System.TimeSpan refreshTime = DateTime.Now.Subtract(Configuration.lastRefreshUsers);
                if (refreshTime.TotalHours < Configuration.refreshUsersHours)
                {
                    return;
                }
            }
            if (async)
            {
                Thread thread = new Thread(Utils.updateDirectoriesLdap);
                thread.Start();
            }
            else
            {
                updateDirectoriesLdap();
            }
            Configuration.lastRefreshUsers = DateTime.Now;
        }

        /// <summary>
        /// procedure to refresh the ADUsers table with information obtained from the Active Directory.
        /// to be executed when the auto refresh elapses
        /// </summary>
        private static void updateDirectoriesLdap()
        {
            try
            {

                Configuration.logger.LogInfo("Refresh LDAP started.");
                int index = 0;
                foreach (DataSourcesDs.DataSourcesRow dataSourceRow in DataSourcesDb.get(null))
                {
                    // Each data source gets its own link server name based on its position in the
                    // list: AppGalmetra0, AppGalmetra1 and so on. Reordering the sources changes which
                    // name each one uses.
                    String linkServer = "AppGalmetra" + index;
                    index++;
                    // Normal mode passes Configuration.adFilterBase once. Workaround mode instead
                    // passes each lowercase letter followed by a star, "a*" to "z*", running the
                    // procedure 26 times per source.
                    if (!Configuration.ldapErrorWorkAround)
                        DBTools.executeNonQuery(Configuration.connectionString, "exec importActiveDirectory @adFilter, @adDomainName, @adServerIp, @adFilterBase, @linkServer", new SqlParameter("@adFilter", dataSourceRow.adFilter), new SqlParameter("@adDomainName", dataSourceRow.dataSourceName), new SqlParameter("@adServerIP", dataSourceRow.serverIpAddress), new SqlParameter("@linkServer", linkServer), new SqlParameter("@adFilterBase", Configuration.adFilterBase));
                    else
                    {
                        // this is just in case LDAP import gets stuck because of it trying to import too many

                        for (int i = 97; i <= 97 + 25; i++)
                        {
                            // Logged at error level, so each letter step appears in the error log.
                            Configuration.logger.LogError("LDAP import (WorkAround), importing char: " + ((char)i).ToString());
                            DBTools.executeNonQuery(Configuration.connectionString, "exec importActiveDirectory @adFilter, @adDomainName, @adServerIp, @adFilterBase, @linkServer", new SqlParameter("@adFilter", dataSourceRow.adFilter), new SqlParameter("@adDomainName", dataSourceRow.dataSourceName), new SqlParameter("@adServerIP", dataSourceRow.serverIpAddress), new SqlParameter("@linkServer", linkServer), new SqlParameter("@adFilterBase", ((char)i).ToString() + "*"));
                        }
                    }

                    String sql = "select COUNT(*) from UsersV where (dataSource_guid=@dataSource_guid) and (phoneNumber <> '') ";
                    // Only rows of this data source whose phoneNumber is not empty are counted.
                    int userCount = DBTools.executeScalar(Configuration.connectionString, sql, new SqlParameter("@dataSource_guid", dataSourceRow.dataSource_guid));
                    
                    DataSourcesDb.updateUserCount(dataSourceRow.dataSource_guid, userCount);
                }

                // Runs after all sources are imported, over every stored LDAP user, not only the
                // ones just imported.
                updateUserCodesAndImagesLdap();

                updateSitesUserCountLDAP();

            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Calculates the encoded values for first, last and extension and retrieves the jpegPhoto
        /// </summary>
        public static void updateUserCodesAndImagesLdap()
        {
            // Walks every stored LDAP user. Its codes are reset to zero and recalculated. When
            // getImagesFromLdap is on, the user's directory entry is bound with its data source's
            // credentials to read a photo; jpegPhoto is used when present, otherwise
            // thumbnailPhoto. The row is saved either way.
            try
            {
                foreach (LdapUsersDs.LdapUsersRow user in LdapUsersDb.get(null))
                {
                    user.firstNameCode = 0;
                    user.lastNameCode = 0;
                    user.filterCode = 0;
                    calculateUserCodesLdap(user);
                    if (Configuration.getImagesFromLdap)
                    {
                        // Looks up the user's own data source for credentials and uses its first
                        // row.
                        DataSourcesDs.DataSourcesDataTable dataSource = DataSourcesDb.get(new SqlParameter("@dataSource_guid", user.dataSource_guid));
                        MemoryStream jpegMS = new MemoryStream();
                        try
                        {
                            DirectoryEntry entry = new DirectoryEntry("LDAP://" + user.dn);
                            entry.Username = dataSource[0].userName;
                            entry.Password = dataSource[0].password;
                            // Reading NativeObject forces the bind, so bad credentials or an
                            // unreachable server throw here. The catch below logs that, and the
                            // user is still saved without a new photo.
                            object oNative = entry.NativeObject;
                            BinaryWriter writer = new BinaryWriter(jpegMS);
                            PropertyValueCollection _jpegPhoto = entry.Properties["jpegPhoto"];
                            if (_jpegPhoto.Count != 0)
                            {
                                byte[] jpegImageArray = (byte[])_jpegPhoto[0];
                                writer.Write(jpegImageArray);
                                user.jpegPhoto = jpegMS.ToArray();
                            }
                            else
                            {
                                PropertyValueCollection _thumbnailPhoto = entry.Properties["thumbnailPhoto"];
                                if (_thumbnailPhoto.Count != 0)
                                {
                                    byte[] thumbnailArray = (byte[])_thumbnailPhoto[0];
                                    writer.Write(thumbnailArray);
                                    user.thumbnailPhoto = jpegMS.ToArray();
                                }
                            }
                            writer.Close();
                            entry.Close();
                            entry.Dispose();
                        }
                        catch (Exception ex)
                        {
                            // Only the message is logged; the loop goes on to save this user.
                            Configuration.logger.LogError(ex.Message);
                        }
                    }
                    LdapUsersDb.updateUserDataLdap(user);
                }
            }
            catch (Exception ex)
            {
                // An error outside the image block, such as a failed save, ends the loop for all
                // remaining users.
                Configuration.logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Calculates the encoded values for first, last and extension
        /// </summary>
        private static void calculateUserCodesLdap(LdapUsersDs.LdapUsersRow user)
        {
            string firstNameCode = "";
            string lastNameCode = "";
            string filterCode = "";

            if (user.givenName.Length != 0)
            {
                firstNameCode = encodeT9(user.givenName);
                if (firstNameCode.Length != 0)
                {
                    int length = firstNameCode.Length > 9 ? 9 : firstNameCode.Length;
                    user.firstNameCode = int.Parse(firstNameCode.Substring(firstNameCode.Length - length, length));
                }
            }
            if (user.sn.Length != 0)
            {
                lastNameCode = encodeT9(user.sn);
                if (lastNameCode.Length != 0)
                {
                    int length = lastNameCode.Length > 9 ? 9 : lastNameCode.Length;
                    user.lastNameCode = int.Parse(lastNameCode.Substring(lastNameCode.Length - length, length));
                }
            }
            if (Configuration.filterColumn != "")
            {
                UsersVDs.UsersVRow bdUsersVRow = UsersVDb.getById(user.user_guid.ToString().ToUpper());
                if (bdUsersVRow.filter.Length != 0)
                {
                    filterCode = encodeT9(bdUsersVRow.filter);
                    if (filterCode.Length != 0)
                    {
                        int length = filterCode.Length > 9 ? 9 : filterCode.Length;

                        user.filterCode = int.Parse(filterCode.Substring(filterCode.Length - length, length));
                    }
                }

            }
        }

        //////////////////////////////////////////////////////////////////////////////////////
        /// New import implementation
        /// This import handles large scale AD where returning all users into memory can load the server
        /// It iterates over each OU separately so a single query is not executed

        public static void updateDirectoriesLdapNew(bool force, bool async)
        {
            // Gate for the per-source LDAP import. It uses the same settings and the same shared
            // timestamp as updateDirectoriesLdap, and writes the timestamp after the run finishes
            // or is launched.
            if (!force)
            {
                // if the refresh is disabled or upper limit not yet reached not to execute
                if (Configuration.refreshUsersHours == 1000)
                {
                    return;
                }

                System.TimeSpan refreshTime = DateTime.Now.Subtract(Configuration.lastRefreshUsers);
                if (refreshTime.TotalHours < Configuration.refreshUsersHours)
                {
                    return;
                }
            }

            if (async)
            {
                Thread thread = new Thread(() => updateDirectoriesLdapNew());
                thread.Start();
            }
            else
            {
                updateDirectoriesLdapNew();
            }

            Configuration.lastRefreshUsers = DateTime.Now;
        }


        /// <summary>
        /// For each data source, loads the stored users keyed by dn, queries the directory and
        /// stores the results. It then deletes stored users whose dn was not returned, stamps the
        /// query time and refreshes the counts. Sources are independent: an exception is logged, a
        /// five-second pause follows, and the next source is tried.
        /// </summary>
        private static void updateDirectoriesLdapNew()
        {
            using (DataSourcesDs.DataSourcesDataTable dataSources = DataSourcesDb.get(null))
            {
                foreach (DataSourcesDs.DataSourcesRow dataSourceRow in dataSources)
                {
                    try
                    {
                        // Initiate the LDAP query
                        Configuration.logger.LogCritical(String.Format("Starting AD query for {0}", dataSourceRow.dataSourceLabel));

                        Dictionary<string, LdapUsersDs.LdapUsersRow> existingLdapUsersForSource = Utils.getDatasourceLdapUsers(dataSourceRow.dataSource_guid);

                        Dictionary<string, SearchResult> retrievedSearchResults = Utils.EnumerateOU(Utils.getLdapBaseDn(dataSourceRow), dataSourceRow);

                        // When the directory query fails before any result arrives, EnumerateOU
                        // returns an empty set. The store and the deletion are then skipped, so an
                        // unreachable source removes no one.
                        if (retrievedSearchResults.Count > 0)
                        {
                            Utils.storeSearchResults(retrievedSearchResults, dataSourceRow, existingLdapUsersForSource, Configuration.firstNameColumn, Configuration.lastNameColumn, Configuration.filterColumn);

                            // delete the users that no longer exist in the AD
                            ArrayList removedUsers = new ArrayList();
                            foreach (KeyValuePair<String, LdapUsersDs.LdapUsersRow> ldapUser in existingLdapUsersForSource)
                            {
                                // The keys match because stored rows are keyed by their dn and new
                                // rows are saved with the result key as their dn. Users that were
                                // returned but have no number are not handled here;
                                // storeSearchResults already dealt with them.
                                if (!retrievedSearchResults.ContainsKey(ldapUser.Key))
                                {
                                    removedUsers.Add(String.Format("'{0}'", ldapUser.Value.user_guid));
                                }
                            }
                            string[] removedUserIdsArray = (string[])removedUsers.ToArray(typeof(string));
                            if (removedUserIdsArray.Length != 0)
                            {
                                LdapUsersDb.delete(String.Join(", ", removedUserIdsArray));
                            }

                            // set the last time we've had queried this data source/AD
                            DataSourcesDb.updateLastQueryTime(dataSourceRow.dataSource_guid);

                            String sql = "select COUNT(*) from UsersV where (dataSource_guid=@dataSource_guid) and (phoneNumber <> '') ";
                            int userCount = DBTools.executeScalar(Configuration.connectionString, sql, new SqlParameter("@dataSource_guid", dataSourceRow.dataSource_guid));

                            DataSourcesDb.updateUserCount(dataSourceRow.dataSource_guid, userCount);

                            // Site counts are recomputed after each source, over all users.
                            updateSitesUserCountLDAP();

                            string messageResult = String.Format("{0} - total users {1} - removed {2}.", dataSourceRow.dataSourceLabel, userCount, removedUserIdsArray.Length);
                            Configuration.logger.LogCritical(messageResult);
                            sendStatus(messageResult);

                            // Pauses three seconds between sources.
                            System.Threading.Thread.Sleep(3000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Configuration.logger.LogError(String.Format("Error import for this source will be aborted - {0}", ex));
                        sendStatus(String.Format("{0} Error: {1}.", dataSourceRow.dataSourceLabel, ex.Message));
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            }
        }


        /// <summary>
        /// Binds to the directory at connectString and returns every matching entry keyed by its
        /// path. The key is distinguishedname for Active Directory and adspath for a directory
        /// whose bind user name contains "uid=". A DirectoryServicesCOMException is logged and the
        /// results gathered so far are returned; other exceptions reach the caller.
        /// </summary>
        private static Dictionary<string, SearchResult> EnumerateOU(string connectString, DataSourcesDs.DataSourcesRow dataSourceRow)
        {
            // dictionary of search results, with the dn/path as the key and the search result as it value
            Dictionary<string, SearchResult> dnSearchResults = new Dictionary<string, SearchResult>();
            try
            {
                Configuration.logger.LogCritical(String.Format("Querying - {0}", connectString));
                sendStatus(String.Format("Querying - {0}", connectString));
                // The user name is lower-cased before the check, so "UID=" also matches.
                bool isSunOneDirectory = dataSourceRow.userName.ToLower().Contains("uid=");

                using (DirectoryEntry directoryEntry = new DirectoryEntry(connectString))
                {
                    if (isSunOneDirectory)
                    {
                        // Set directory username and secret
                        directoryEntry.Username = dataSourceRow.userName;
                        directoryEntry.Password = dataSourceRow.password;
                        // This branch binds with ServerBind and loads the property cache, while
                        // the other branch forces the bind through NativeObject; both use the data
                        // source's credentials.
                        directoryEntry.AuthenticationType = AuthenticationTypes.ServerBind;
                        //try recaching the credentials
                        directoryEntry.RefreshCache();
                    }
                    else
                    {
                        // Set directory username and secret
                        directoryEntry.Username = dataSourceRow.userName;
                        directoryEntry.Password = dataSourceRow.password;
                        // Actually connect to the directory, alternative could be to use directoryEntry.RefreshCache();
                        object oNative = directoryEntry.NativeObject;
                    }

                    // Initialize a searcher
                    DirectorySearcher directorySearcher = new DirectorySearcher();
                    // Configure the searcher       
                    String[] ldapColumns = isSunOneDirectory ? ldapColumsSun() : ldapColums();
                    // Only the non-uid branch limits which attributes are loaded. The other branch
                    // loads every attribute, which the adspath lookup below relies on.
                    if (!isSunOneDirectory)
                        directorySearcher.PropertiesToLoad.AddRange(ldapColumns);
                    directorySearcher.SearchRoot = directoryEntry;
                    directorySearcher.SearchScope = SearchScope.Subtree;
                    // @see http://msdn.microsoft.com/en-us/library/aa746475%28v=vs.85%29.aspx http://msdn.microsoft.com/en-us/library/ms675820%28v=vs.85%29.aspx
                    directorySearcher.CacheResults = false;
                    if (!isSunOneDirectory)
                    {
                        // A PageSize of 500 turns on paged search, so result sets larger than the
                        // server's size limit are read page by page.
                        directorySearcher.Filter = "(objectCategory=user)";
                        directorySearcher.PageSize = 500; // http://msdn.microsoft.com/en-us/library/aa367013%28v=vs.85%29.aspx
                    }
                    else
                        directorySearcher.Filter = "(objectClass=person)";

                    // If onlyAddActiveUsers is true then this will filter unused accounts    
                    if (Configuration.onlyAddActiveUsers)
                    {
                        // When set, the configured filter replaces the filter chosen above for
                        // both kinds of directory.
                        directorySearcher.Filter = Configuration.activeUserFilter;
                    }

                    // Execute the Active Directory query - http://msdn.microsoft.com/en-us/library/system.directoryservices.directorysearcher.filter.aspx
                    using (SearchResultCollection searchResults = directorySearcher.FindAll())
                    {
                        foreach (SearchResult searchResult in searchResults)
                        {
                            if (!isSunOneDirectory)
                            {
                                foreach (String searchResultPath in searchResult.Properties["distinguishedname"])
                                {
                                    // Dictionary.Add throws on a repeated key. That exception is
                                    // not a DirectoryServicesCOMException, so it reaches
                                    // updateDirectoriesLdapNew and aborts the source.
                                    dnSearchResults.Add(searchResultPath, searchResult);
                                }
                            }
                            else
                            {
                                // Scans every property of the result. When it reaches adspath it
                                // adds the first value and leaves the inner loop.
                                IDictionaryEnumerator DicEnu = searchResult.Properties.GetEnumerator();
                                while (DicEnu.MoveNext())
                                {
                                    System.Collections.IEnumerator resultPropertyCollectionEnumerator = ((ResultPropertyValueCollection)DicEnu.Value).GetEnumerator();
                                    while (resultPropertyCollectionEnumerator.MoveNext())
                                    {
                                        if (DicEnu.Key.ToString().ToLower() == "adspath")
                                        {
                                            dnSearchResults.Add(resultPropertyCollectionEnumerator.Current.ToString(), searchResult);
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (System.DirectoryServices.DirectoryServicesCOMException ex)
            {
                Configuration.logger.LogError("Directory Error: " + ex.Message);
                sendStatus(String.Format("{0} Error: {1}.", dataSourceRow.dataSourceLabel, ex.Message));
                System.Threading.Thread.Sleep(5000);
            }
            return dnSearchResults;
        }

        /// <summary>
        /// Row overload of the phone test. Each configured column is read by name from the
        /// LdapUsers row, so a configured name must be a column of that table or the indexer
        /// throws; "null" leaves a slot unused. Without the setting, any of five numbers is enough;
        /// fax is not counted here, unlike in the EndUser overload.
        /// </summary>
        private static bool PhoneNumbersNotEmpty(LdapUsersDs.LdapUsersRow userToAdd)
        {

            // check the configured numbers from the screen
            if (Configuration.onlyAddUsersWithConfiguredNumbers)
            {
                Boolean notEmpty = true;
                if (Configuration.officePhoneColumn != "null")
                {
                    notEmpty = notEmpty && userToAdd[Configuration.officePhoneColumn].ToString() != "";
                }
                if (Configuration.mobilePhoneColumn != "null")
                {
                    notEmpty = notEmpty && userToAdd[Configuration.mobilePhoneColumn].ToString() != "";
                }
                if (Configuration.otherPhoneColumn != "null")
                {
                    notEmpty = notEmpty && userToAdd[Configuration.otherPhoneColumn].ToString() != "";
                }
                return notEmpty;
            }
            else
            {                
                // check if any number available
                return userToAdd.telephoneNumber != "" || userToAdd.mobile != "" || userToAdd.ipPhone != "" || userToAdd.homePhone != "" || userToAdd.pager != "";
            }
        }

        /// <summary>
        /// Turns each search result into an LdapUsers row and decides what to do with it. New users
        /// with a number are inserted with codes and new users without one are skipped. Known users
        /// with a number are updated only when a column or photo differs, and known users without
        /// one are deleted. A failure on one user is counted and logged, the loop moves on, and the
        /// counters feed each status line and the final log line.
        /// </summary>
        private static void storeSearchResults(Dictionary<string, SearchResult> dnSearchResults, 
                                                DataSourcesDs.DataSourcesRow dataSourceRow, 
                                                Dictionary<string, LdapUsersDs.LdapUsersRow> existingLdapUsersSource, 
                                                string firstNameColumn, 
                                                string lastNameColumn, 
                                                string filterColumn)
        {
            int userAddedCount = 0;
            int userChangedCount = 0; // includes image changes
            int userSameCount = 0; // there is a good chance this will be the majority in terms of numbers
            int userProcessedCount = 0;
            int userImportErrorCount = 0;
            int userImportSkippedCount = 0;


            foreach (KeyValuePair<string, SearchResult> key in dnSearchResults)
            {
                try
                {
                    SearchResult result = key.Value;
                    // A fresh row from a new dataset serves as a detached buffer, so its column
                    // definitions and MaxLength values come from the table schema.
                    LdapUsersDs.LdapUsersRow userToAdd = new LdapUsersDs().LdapUsers.NewLdapUsersRow();
                    
                    // check to see if we had loaded this user in a previous import
                    LdapUsersDs.LdapUsersRow existingLdapUser = null;
                    bool newUser = true;
                    // created changed flag
                    bool userChanged = false;
                    

                    // check if user already in DB? update it, otherwise add it.
                    if (existingLdapUsersSource.ContainsKey(key.Key))
                    {
                        // Existing users keep their guid and update time; a new user gets a new
                        // guid and the current time.
                        newUser = false;
                        existingLdapUser = existingLdapUsersSource[key.Key];
                        userToAdd.user_guid = existingLdapUser.user_guid;
                    }
                    else
                    {
                        userToAdd.user_guid = System.Guid.NewGuid();
                    }

                    // LDAP users carry cluster number 0.
                    userToAdd.clusterNumber = 0;
                    userToAdd.dataSource_guid = dataSourceRow.dataSource_guid;
                    userToAdd.updateTime = newUser ? DateTime.Now : existingLdapUser.updateTime;
                    userToAdd.dn = newUser ? key.Key : existingLdapUser.dn;
                    
                    String[] ldapColumns = dataSourceRow.userName.ToLower().Contains("uid=") ? ldapColumsSun() : ldapColums();
                    foreach (string ldapColumn in ldapColumns)
                    {
                        string recordColumn = ldapColumn;
                        // dn, adspath and the photos are handled elsewhere, and "l" is saved into
                        // the city column. Every other attribute name, including the configured
                        // name columns, must also be a column name of LdapUsers.
                        if (ldapColumn == "distinguishedname" || ldapColumn == "adspath" || ldapColumn == "jpegPhoto" || ldapColumn == "thumbnailPhoto")
                            continue;
                        if (ldapColumn == "l")
                            recordColumn = "city";
                        // adjust the values to the matching data column length
                        int maxLength = userToAdd.Table.Columns[recordColumn].MaxLength;
                        // Values longer than the column's MaxLength are cut by getScProperty
                        // before they are compared or stored.
                        string columnValue = getScProperty(result, ldapColumn, "", maxLength);
                        // second check to see if any of the data changed
                        if ((!userChanged) && !newUser)
                        {
                            // Comparison stops at the first difference. Values are compared as
                            // text, so a stored null compares as an empty string.
                            if (columnValue != existingLdapUser[recordColumn].ToString())
                                userChanged = true;
                        }
                        userToAdd[recordColumn] = columnValue;
                    }
                    
                    // Sets attr1 to attr12 to empty strings; the index runs from 1 up to 12.
                    for (int index = 1; index < 13; index++)
                    {
                        userToAdd[String.Format("attr{0}", index)] = "";
                    }

                    // handle the image
                    if (Configuration.getImagesFromLdap)
                    {
                        try
                        {
                            MemoryStream jpegMS = new MemoryStream();
                            BinaryWriter writer = new BinaryWriter(jpegMS);
                            ResultPropertyValueCollection jpegPhoto = result.Properties["jpegPhoto"];
                            if (jpegPhoto.Count != 0)
                            {
                                // For a new user, a stored user without a jpegPhoto, or different
                                // bytes, the user is marked changed and the new bytes are kept.
                                // Equal bytes reuse the stored array, so no change is recorded.
                                byte[] jpegImageArray = (byte[])jpegPhoto[0];
                                
                                // check if the image dramatically changed
                                if (existingLdapUser == null || existingLdapUser.IsjpegPhotoNull() || !jpegImageArray.SequenceEqual(existingLdapUser.jpegPhoto))
                                {
                                    writer.Write(jpegImageArray);

                                    if (!userChanged)
                                        userChanged = true;
                                    userToAdd.jpegPhoto = jpegMS.ToArray();
                                }
                                else
                                {
                                    userToAdd.jpegPhoto = existingLdapUser.jpegPhoto;
                                }
                            }
                            else
                            {
                                // thumbnailPhoto is read only when jpegPhoto has no value, and the
                                // same compare rule applies.
                                ResultPropertyValueCollection thumbnailPhoto = result.Properties["thumbnailPhoto"];
                                if (thumbnailPhoto.Count != 0)
                                {
                                    byte[] thumbnailArray = (byte[])thumbnailPhoto[0];

                                    // check if the image dramatically changed
                                    if (existingLdapUser == null || existingLdapUser.IsthumbnailPhotoNull() || !thumbnailArray.SequenceEqual(existingLdapUser.thumbnailPhoto))
                                    {
                                        writer.Write(thumbnailArray);

                                        if (!userChanged)
                                            userChanged = true;
                                        userToAdd.thumbnailPhoto = jpegMS.ToArray();
                                    }
                                    else
                                    {
                                        userToAdd.thumbnailPhoto = existingLdapUser.thumbnailPhoto;
                                    }
                                }
                            }
                            writer.Close();
                        }
                        catch (Exception exImg)
                        {
                            // An image error is logged, and the user is still processed with
                            // whatever was set before the error.
                            Configuration.logger.LogError(String.Format("Error importing image, continuing. - {0}", exImg));
                        }
                    }                       

                    // user is new
                    if (newUser)
                    {
                        // The filter data is read from the result by the configured filter column,
                        // capped at 250 characters, and encoded along with the names.
                        if (PhoneNumbersNotEmpty(userToAdd))
                        {
                            // get the search code
                            String filterData = getScProperty(result, filterColumn, "", 250);
                            Utils.calculateUserCodesLdapNew(userToAdd, filterData);

                            LdapUsersDb.insertUserLdap(userToAdd);
                            userAddedCount++;
                        }
                        else
                        {
                            userImportSkippedCount++;
                        }
                    }
                    // is there an existing user?
                    else
                    {
                        if (PhoneNumbersNotEmpty(userToAdd))
                        {
                            // Only changed users get a new update time and a write. Unchanged ones
                            // are counted as same and left untouched, codes included.
                            if (userChanged)
                            {
                                // get the search code
                                String filterData = getScProperty(result, filterColumn, "", 250);
                                Utils.calculateUserCodesLdapNew(userToAdd, filterData);

                                userToAdd.updateTime = DateTime.Now;
                                LdapUsersDb.updateUserDataLdap(userToAdd);
                                userChangedCount++;
                            }
                            else
                            {
                                userSameCount++;
                            }
                        }
                        else
                        {
                            // A known user who no longer has a usable number is removed at once.
                            // Its dn is still in the result set, so the caller's sweep does not
                            // select it.
                            LdapUsersDb.delete(String.Format("'{0}'", userToAdd.user_guid));
                        }
                    }
                }
                catch (Exception exDn)
                {
                    // Keep processing users no matter how many fail.
                    userImportErrorCount++;
                    Configuration.logger.LogError(String.Format("Error importing user - {0} - {1}", key.Key, exDn));
                }
                finally
                {
                    userProcessedCount++;
                    // Builds the progress line with the counts so far and the current key, and
                    // passes it to sendStatus after every user, failed or not.
                    sendStatus(String.Format("Processing users from {0} - {1} / {2} total\n-[added:{3} changed:{4} same:{5} error:{6} skipped:{7}]\n-{8}", dataSourceRow.dataSourceLabel, userProcessedCount, dnSearchResults.Count, userAddedCount, userChangedCount, userSameCount, userImportErrorCount, userImportSkippedCount, key.Key));
                }
            }

            Configuration.logger.LogCritical(String.Format("Final user import counts: {0} - {1}/{2}total\n [added:{3} | changed:{4} | same:{5} | errors:{6} | skipped no number:{7 }]", dataSourceRow.dataSourceLabel, userProcessedCount, dnSearchResults.Count, userAddedCount, userChangedCount, userSameCount, userImportErrorCount, userImportSkippedCount));
            
            // Pauses five seconds after each source's batch.
            System.Threading.Thread.Sleep(5000);
        }

        /// <summary>
        /// The body is empty, so the status lines built by callers have no effect here; the logger
        /// calls next to them are what record progress.
        /// </summary>
        private static void sendStatus(string statusToSend)
        {
        }


        /// <summary>
        /// Attribute list for Active Directory. The first entry is the key attribute, the first and
        /// last name attributes come from configuration, "l" is stored as city, and the two photo
        /// attributes are loaded for the image step but not copied as columns. The list limits what
        /// the searcher loads and also drives the column copy in storeSearchResults.
        /// </summary>
        public static string[] ldapColums()
        {
            return new String[] { 
                "distinguishedname", 
                "cn",// display name
                Configuration.firstNameColumn, 
                Configuration.lastNameColumn, 
                "telephoneNumber", 
                "homePhone", 
                "ipPhone", 
                "mobile", 
                "pager", 
                "facsimileTelephoneNumber", 
                "company",
                "department", 
                "l",// office
                "title", 
                "mail", 
                "wWWHomePage", 
                "physicalDeliveryOfficeName",
                "initials",                
                "st",// state
                "streetAddress", 
                "jpegPhoto",
                "thumbnailPhoto"};
        }

        /// <summary>
        /// Same list with adspath in place of distinguishedname. Here it drives only the column
        /// copy, since that searcher loads all attributes.
        /// </summary>
        public static string[] ldapColumsSun()
        {
            return new String[] { 
                "adspath",
                "cn",// display name
                Configuration.firstNameColumn, 
                Configuration.lastNameColumn, 
                "telephoneNumber", 
                "homePhone", 
                "ipPhone", 
                "mobile", 
                "pager", 
                "facsimileTelephoneNumber", 
                "company",
                "department", 
                "l",// office
                "title", 
                "mail", 
                "wWWHomePage", 
                "physicalDeliveryOfficeName", 
                "initials",
                "st",// state
                "streetAddress", 
                "jpegPhoto",
                "thumbnailPhoto"
            };
        }

        /// <summary>
        /// For every site row, counts the UsersV rows whose filter equals the site code and stores
        /// that count on the site.
        /// </summary>
        public static void updateSitesUserCountLDAP()
        {
            App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsDataTable siteDetailsTable = CUCMSiteDetailsDb.get();            
            String sql = "select COUNT(*) from UsersV where ([filter] = @filter) ";
            foreach (App_Galmetra.DataModel.CUCMSiteDetailsDs.CUCMSiteDetailsRow siteDetailsRow in siteDetailsTable)
            {
                int userCount = DBTools.executeScalar(Configuration.connectionString, sql, new SqlParameter("@filter", siteDetailsRow.siteCode));
                CUCMSiteDetailsDb.updateSiteUserCount(siteDetailsRow.siteCode, userCount);
            }
        }

        /// <summary>
        /// gets the already known users of the data source - key = distinguished name
        /// </summary>
        /// <returns>the users of the data source</returns>
        public static Dictionary<String, LdapUsersDs.LdapUsersRow> getDatasourceLdapUsers(Guid dataSource_guid)
        {
            Dictionary<String, LdapUsersDs.LdapUsersRow> ldapUsers = new Dictionary<String, LdapUsersDs.LdapUsersRow>();
            using (LdapUsersDs.LdapUsersDataTable ldapUserInfo = LdapUsersDb.get(new SqlParameter("@dataSource_guid", dataSource_guid)))
            {
                for (int i = 0; i < ldapUserInfo.Count; i++)
                {
                    // Keyed by dn; if two rows share a dn, the later one wins.
                    ldapUsers[ldapUserInfo[i].dn] = ldapUserInfo[i];
                }
                ldapUserInfo.Dispose();
            }
            return ldapUsers;
        }

        /// <summary>
        /// Like calculateUserCodesLdap, but the filter text is passed in, and each code is set to 0
        /// whenever its text or its encoding is empty, so a cleared name also clears an old code.
        /// Example: the surname "O'Neil" encodes, read right to left, as "534616" and is stored as
        /// 534616.
        /// </summary>
        public static void calculateUserCodesLdapNew(LdapUsersDs.LdapUsersRow user, String filterData)
        {
            string firstNameCode = "";
            string lastNameCode = "";
            string filterCode = "";

            if (user.givenName.Length != 0)
            {
                firstNameCode = encodeT9(user.givenName);
                if (firstNameCode.Length != 0)
                {
                    int length = firstNameCode.Length > 9 ? 9 : firstNameCode.Length;
                    user.firstNameCode = int.Parse(firstNameCode.Substring(firstNameCode.Length - length, length));
                }
                else
                {
                    user.firstNameCode = 0;
                }
            }
            else
            {
                user.firstNameCode = 0;
            }
            if (user.sn.Length != 0)
            {
                lastNameCode = encodeT9(user.sn);
                if (lastNameCode.Length != 0)
                {
                    int length = lastNameCode.Length > 9 ? 9 : lastNameCode.Length;
                    user.lastNameCode = int.Parse(lastNameCode.Substring(lastNameCode.Length - length, length));
                }
                else
                {
                    user.lastNameCode = 0;
                }
            }
            else
            {
                user.lastNameCode = 0;
            }
            if (filterData.Length != 0)
            {
                filterCode = encodeT9(filterData);
                if (filterCode.Length != 0)
                {
                    int length = filterCode.Length > 9 ? 9 : filterCode.Length;
                    user.filterCode = int.Parse(filterCode.Substring(filterCode.Length - length, length));
                }
                else
                {
                    user.filterCode = 0;
                }
            }
            else
            {
                user.filterCode = 0;
            }
        }

        /// <summary>
        /// returns the value of the given property (it the user had any else it return the default value)
        /// </summary>
        /// <param name="sc"></param>
        /// <param name="property"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static String getScProperty(SearchResult sc, String property, String defaultValue, int maxLength)
        {
            // Only the first value of the property is examined. A non-empty value is returned, and
            // an empty one returns the default, as does a property with no values. A value longer
            // than maxLength is cut to maxLength - 1 characters: a 60-character value with
            // maxLength 50 comes back with 49.
            String propertyValue = String.Empty;

            foreach (Object value in sc.Properties[property])
            {
                propertyValue = (String)value;
                if (propertyValue.Length > maxLength)
                    propertyValue = propertyValue.Substring(0, maxLength - 1);
                if (propertyValue != String.Empty)
                    return propertyValue;
                return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// DirectoryEntry version: the property's Value is turned into text and cut to maxLength -
        /// 1 characters when it is longer than maxLength. With no values, the default is returned.
        /// </summary>
        public static String getDeProperty(DirectoryEntry de, String property, String defaultValue, int maxLength)
        {
            if (de.Properties[property].Count != 0)
            {
                String propertyValue = de.Properties[property].Value.ToString();
                if (propertyValue.Length > maxLength)
                    propertyValue = propertyValue.Substring(0, maxLength - 1);
                return propertyValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Writes a JPEG file into a user's jpegPhoto attribute. It binds to the dn on the data
        /// source's server with its credentials, reads the whole file, replaces the attribute's
        /// values with the bytes and commits. Any failure, from the bind, the file read or the
        /// commit, is logged by message and not rethrown, so callers get no signal.
        /// </summary>
        public static void uploadImageToAD(String jpegFileName, String userDn, DataSourcesDs.DataSourcesRow dataSourceRow)
        {
            try
            {
                DirectoryEntry entry = new DirectoryEntry(String.Format("LDAP://{0}/{1}", dataSourceRow.serverIpAddress, userDn));

                // Set directory username and secret
                entry.Username = dataSourceRow.userName;
                entry.Password = dataSourceRow.password;
                // Actually connect to the directory, alternative could be to use directoryEntry.RefreshCache();
                object oNative = entry.NativeObject;


                FileStream fs = new FileStream(jpegFileName, FileMode.Open);
                BinaryReader reader = new BinaryReader(fs);
                reader.BaseStream.Seek(0, SeekOrigin.Begin);
                byte[] binaryData = new byte[reader.BaseStream.Length];
                binaryData = reader.ReadBytes((Int32)reader.BaseStream.Length);

                entry.Properties["jpegPhoto"].Clear();
                entry.Properties["jpegPhoto"].Insert(0, binaryData);
                
                entry.CommitChanges();
                fs.Close();
                reader.Close();

            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex.Message);
            }
        }

        public static String getLdapBaseDn(DataSourcesDs.DataSourcesRow dataSourceRow)
        {
            String port = dataSourceRow.serverIpPort == 0 ? "" : String.Format(":{0}", dataSourceRow.serverIpPort);

            string ipWithPort = String.Format("{0}{1}", dataSourceRow.serverIpAddress, port); // need to add port 

            String baseDn = dataSourceRow.adFilter;
            string[] adDomainArray = dataSourceRow.dataSourceName.Split('.');
            foreach (String dc in adDomainArray)
            {
                if (baseDn == string.Empty)
                {
                    baseDn += String.Format("DC={0}", dc);
                }
                else
                {
                    baseDn += String.Format(",DC={0}", dc);
                }
            }

            // make filter 
            return String.Format("LDAP://{0}/{1}", ipWithPort, baseDn);

        }

        #region Custom Directories

        /// <summary>
        /// used mainly after changing custom directory table fields, recalcs the code fields
        /// </summary>
        public static void updateCustomDirectories()
        {
            // Recomputes and saves the search codes of every custom directory row. An error on any
            // row ends the loop for the rest.
            try
            {
                foreach (DirectoryRowDs.DirectoryRowRow directoryRow in DirectoryRowDb.getDirectoryRows("", null))
                {
                    DirectoryRowDb.update(calculateCustomCodes(directoryRow, directoryRow.directoryID));

                }
            }
            catch (Exception ex)
            {
                Configuration.logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Sets up to three search codes on a custom directory row from the fields whose role is
        /// not none, sorted by role ascending, so the first three sorted fields feed the first,
        /// second and third code. All three codes start at 0, and the row is returned with only as
        /// many codes as there are fields. Each field's value is read from row column fieldNumber +
        /// 1; for example, fieldNumber 2 reads row[3].
        /// </summary>
        public static DirectoryRowDs.DirectoryRowRow calculateCustomCodes(DirectoryRowDs.DirectoryRowRow row, int directoryID)
        {

            string firstSearchCode = "";
            string secondSearchCode = "";
            string thirdSearchCode = "";

            // get alphabet fields
            DirectoryFieldDs.DirectoryFieldDataTable directoryFields = DirectoryFieldDb.getDirectoryFields(" searchFieldRole != " + DirectoryFieldDb.SEARCH_FIELD_ROLE_NONE, new SqlParameter("@directoryID", directoryID));

            row.firstSearchCode = 0;
            row.secondSearchCode = 0;
            row.thirdSearchCode = 0;

            // if no search field configured
            if (directoryFields.Count == 0)
            {
                // return with 0
                return row;
            }

            // sorting field roles -> order =[first, second, third, none] all other roles will be ignored
            DataView directoryFieldsView = new DataView(directoryFields, "", " searchFieldRole asc ", DataViewRowState.CurrentRows);
            // fieldNumber is parsed from text, so a non-numeric value throws to the caller.
            int firstIndex = int.Parse(directoryFieldsView[0]["fieldNumber"].ToString());
            // retrieve first search value
            if (row[firstIndex + 1].ToString().Length != 0)
            {
                firstSearchCode = encodeT9(row[firstIndex + 1].ToString());
                if (firstSearchCode.Length != 0)
                {
                    // As with user codes, the last nine digits of the reversed encoding are kept;
                    // they cover the first nine characters and fit in an int.
                    int length = firstSearchCode.Length > 9 ? 9 : firstSearchCode.Length;
                    row.firstSearchCode = int.Parse(firstSearchCode.Substring(firstSearchCode.Length - length, length));
                }
            }

            // second value requested?
            if (directoryFieldsView.Count <= 1)
            {
                return row;
            }
            int secondIndex = int.Parse(directoryFieldsView[1]["fieldNumber"].ToString());
            if (row[secondIndex + 1].ToString().Length != 0)
            {
                secondSearchCode = encodeT9(row[secondIndex + 1].ToString());
                if (secondSearchCode.Length != 0)
                {
                    int length = secondSearchCode.Length > 9 ? 9 : secondSearchCode.Length;
                    row.secondSearchCode = int.Parse(secondSearchCode.Substring(secondSearchCode.Length - length, length));
                }
            }

            // third value requested?
            if (directoryFieldsView.Count <= 2)
            {
                return row;
            }
            int thirdIndex = int.Parse(directoryFieldsView[2]["fieldNumber"].ToString());
            if (row[thirdIndex + 1].ToString().Length != 0)
            {
                thirdSearchCode = encodeT9(row[thirdIndex + 1].ToString());
                if (thirdSearchCode.Length != 0)
                {
                    int length = thirdSearchCode.Length > 9 ? 9 : thirdSearchCode.Length;
                    row.thirdSearchCode = int.Parse(thirdSearchCode.Substring(thirdSearchCode.Length - length, length));
                }
            }

            return row;
        }

        /// <summary>
        /// encodes a letter into a number (present in the keypad) 1 if not alpha char
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string encodeT9(String input)
        {
            // Maps text to phone keypad digits, reading from the last character to the first, so
            // the result is reversed: "Bob" gives "262" and "Smith" gives "48467". Digits 1 to 9
            // are kept and letters become their key digit. Everything else, including 0, spaces
            // and accented letters, becomes 1, so "Al-3" gives "3152". An empty input gives an
            // empty string.
            string code = "";

            for (int i = input.Length - 1; i > -1; i--)
            {
                // The input is lower-cased once per character, using the current culture.
                switch (input.ToLower().Substring(i, 1))
                {
                    case "1":
                    case "2":
                    case "3":
                    case "4":
                    case "5":
                    case "6":
                    case "7":
                    case "8":
                    case "9":
                        code += input.ToLower().Substring(i, 1);
                        break;
                    case "a":
                    case "b":
                    case "c":
                        code += 2;
                        break;
                    case "d":
                    case "e":
                    case "f":
                        code += 3;
                        break;
                    case "g":
                    case "h":
                    case "i":
                        code += 4;
                        break;
                    case "j":
                    case "k":
                    case "l":
                        code += 5;
                        break;
                    case "m":
                    case "n":
                    case "o":
                        code += 6;
                        break;
                    case "p":
                    case "q":
                    case "r":
                    case "s":
                        code += 7;
                        break;
                    case "t":
                    case "u":
                    case "v":
                        code += 8;
                        break;
                    case "w":
                    case "x":
                    case "y":
                    case "z":
                        code += 9;
                        break;
                    default:
                        code += 1;
                        break;
                }

            }
            return code;
        }

        #endregion

        #region License helper methods

        // License helper methods

        /// <summary>
        /// obsolete. replaced with cs.
        /// </summary>
        /// <returns></returns>
        public static string getCustomerName()
        {
            // The license is looked up by product name under Configuration.path. A null result
            // throws with a fixed message; otherwise customerName is returned as stored.
            License license = Shared.Licensing.ApplicationLicenses.getLicenseFromPath(Configuration.path, "App-Galmetra");
            if (license == null)
            {
                throw new Exception("The license file was not found.");
            }

            return license.xmlParameters["customerName"].value;
        }

        public static string getMaintEndDate()
        {
            // Same lookup as getCustomerName, returning maintenanceEndDate as stored text without
            // parsing it.
            License license = Shared.Licensing.ApplicationLicenses.getLicenseFromPath(Configuration.path, "App-Galmetra");
            if (license == null)
            {
                throw new Exception("The license file was not found.");
            }

            return license.xmlParameters["maintenanceEndDate"].value;
        }

        /// <summary>
        /// gets the number of ldap sources allowed to be configured by the license
        /// </summary>
        /// <returns></returns>
        public static int getMaxLDAP()
        {
            License license = Shared.Licensing.ApplicationLicenses.getLicenseFromPath(Configuration.path, "App-Galmetra");
            if (license == null)
            {
                throw new Exception("The license file was not found.");
            }

            // when migrating from older versions this parameter will not show up, so the default will be checked ex: 3 or 10
            if (license.xmlParameters["ldapCount"] == null)
            {
                // A license without ldapCount falls back to the licensing library's product
                // default; either value must parse as an int.
                return int.Parse(Shared.Licensing.ApplicationLicenses.getParameterDefault("App-Galmetra", "ldapCount"));
            }

            return int.Parse(license.xmlParameters["ldapCount"].value);
        }

        /// <summary>
        /// gets the number of clusters allowed to be configured by the license
        /// </summary>
        /// <returns></returns>
        public static int getMaxClusters()
        {
            License license = Shared.Licensing.ApplicationLicenses.getLicenseFromPath(Configuration.path, "App-Galmetra");
            if (license == null)
            {
                throw new Exception("The license file was not found.");
            }

            // when migrating from older versions this parameter will not show up, so the default will be checked ex: 3 or 10
            if (license.xmlParameters["clusterCount"] == null)
            {
                // Same fallback for clusterCount: the library default is used when the license
                // lacks the parameter.
                return int.Parse(Shared.Licensing.ApplicationLicenses.getParameterDefault("App-Galmetra", "clusterCount"));
            }

            return int.Parse(license.xmlParameters["clusterCount"].value);
        }

        #endregion

        #region Phone helper methods

        // Phone helper methods

        /// <summary>
        /// verifies the app license
        /// </summary>
        /// <param name="productInstalled">whether we're checking against a run time or an install time license</param>
        public static void checkApplicationLicense(bool productInstalled)
        {


            // Checking the main license.
            License syn_appsLicense = License.readXmlAsLicense(FileUtils.readFile(Path.Combine(Configuration.path, "MeldaLor.license")));
            // check runs with the product name before any other test. Production licenses get
            // further tests only when productInstalled is true: they need macAddress and
            // callManagerID parameters, a MAC equal to one in Configuration.localMACs, no more
            // data sources and clusters than allowed, and a maintenance end later than the release
            // date. Each failed test throws an Exception carrying a message for the user.
            syn_appsLicense.check("App-Galmetra", true);

            if (productInstalled && syn_appsLicense.xmlParameters["Type"].value == "Production")
            {
                if (syn_appsLicense.xmlParameters["macAddress"] == null || syn_appsLicense.xmlParameters["callManagerID"] == null)
                {
                    throw new Exception("You license does not apply to this App-Galmetra version. Please contact MeldaLor to obtain a new license.");
                }

                String licenseMac = syn_appsLicense.xmlParameters["macAddress"].value;

                //check if there is any match in the local mac array.  This will ensure that the user has not changed the local
                //mac in his installation
                bool matchFound = false;

                // The comparison is exact string equality, so letter case and separators must
                // match the stored form.
                foreach (string mac in Configuration.localMACs)
                {
                    if (mac == licenseMac)
                    {
                        matchFound = true;
                    }
                }

                if (matchFound == false)
                {
                    throw new Exception("This production license is not registered for your local environment. Please contact sales@vendor.example to request another license.");
                }
                    
                int ldapCount;
                // when migrating from older versions this parameter will not show up, so the default will be checked ex: 3 or 10
                if (syn_appsLicense.xmlParameters["ldapCount"] == null)
                {
                    ldapCount = int.Parse(Shared.Licensing.ApplicationLicenses.getParameterDefault("App-Galmetra", "ldapCount"));
                }
                else
                {
                    ldapCount = int.Parse(syn_appsLicense.xmlParameters["ldapCount"].value);
                }
                // Only more sources than allowed throws; an equal count passes, for example 3
                // sources with an ldapCount of 3.
                if (DataSourcesDb.get(null).Count > ldapCount)
                {
                    throw new Exception("You have too many LDAP Sources configured, re run configuration and delete some.");
                }

                int clusterCount;
                // when migrating from older versions this parameter will not show up, so the default will be checked ex: 3 or 10
                if (syn_appsLicense.xmlParameters["clusterCount"] == null)
                {
                    clusterCount = int.Parse(Shared.Licensing.ApplicationLicenses.getParameterDefault("App-Galmetra", "clusterCount"));
                }
                else
                {
                    clusterCount = int.Parse(syn_appsLicense.xmlParameters["clusterCount"].value);
                }
                // Same rule for clusters: the configured count may equal the limit but not exceed
                // it.
                if (CUCMSiteDetailsDb.getNumClusters() > clusterCount)
                {
                    throw new Exception("You have too many CUCM Clusters configured, re run configuration and delete some.");
                }

                // Both dates are parsed with en-US formats, the release date after a trip through
                // ToString. A maintenance end equal to the release date is rejected.
                DateTime maintEndDate = DateTime.Parse(syn_appsLicense.xmlParameters["maintenanceEndDate"].value, new CultureInfo("en-US").DateTimeFormat);
                DateTime compareDate = DateTime.Parse(Configuration.releaseDate.ToString(), new CultureInfo("en-US").DateTimeFormat);

                if (maintEndDate <= compareDate)
                {
                    throw new Exception("Your license does not apply to this App-Galmetra version. Please contact MeldaLor to obtain a new license.");
                }
            }
            // This test runs regardless of productInstalled, and both of its branches throw. After
            // more than 40 days since the license date it throws a plain Exception; otherwise it
            // throws ActivationRequiredException with the days left. Example: 12 days gives 28
            // days left, 40 days gives 0 and still the activation exception, and 41 days gives -1
            // and the plain one.
            if (syn_appsLicense.xmlParameters["Type"].value == "Production Requiring Activation")
            {
                // open and read license file for specified date
                DateTime installDate = DateTime.Parse(syn_appsLicense.xmlParameters["date"].value, new CultureInfo("en-US").DateTimeFormat);

                // check to see if the current date - invokeTime is greater then 40 then do not allow to login
                TimeSpan length = DateTime.Now.Subtract(installDate);

                // The number of days left. Starts at 40. When this counter runs to zero the application licence stops working.
                int daysLeft = 40 - length.Days;
                if(daysLeft < 0)
                {
                    throw new Exception("You have to run License Utility to activate this product.");
                }
                else
                {
                    throw new ActivationRequiredException("This product is not activated. Please run License Utility in the next " + daysLeft + " days to activate it.");
                }
            }
        }

        /// <summary>
        /// verifies the app license in a xml service
        /// <para/>Runs a check that doesn't validate the run time license (since this code is run during install).
        /// </summary>
        public static void checkApplicationLicenseForXMLPage()
        {

            try
            {
                // ActivationRequiredException is dropped here so a page can still render during
                // the grace period. Any other license error is written to the phone as a text
                // screen, and the response is ended.
                checkApplicationLicense(true);
            }
            catch (ActivationRequiredException)
            {
                // do nothing since that means reactivation is required. but i shouldn't stop the user from using the app.
            }
            catch (Exception ex)
            {
                showErrorOnPhone("App-Galmetra license error", ex.Message);
            }
        }

        
        /// <summary>
        /// logs the passed exception and sends a friendly message with its description
        /// to the user
        /// </summary>
        /// <param name="ex"></param>
        public static void handlePhoneError(Exception ex)
        {
            try
            {
                // If the logger itself throws, both errors go to Trace instead; the phone message
                // is sent either way.
                Configuration.logger.LogError(ex);
            }
            catch (Exception eex)
            {
                Trace.WriteLine("Critical Error. Message: " + eex.Message + 
                    "\nStack: " + eex.StackTrace + " Unable to log error. Message: " + 
                    ex.Message + "\nStack: " + ex.StackTrace);
            }

            showErrorOnPhone("Error", ex.Message);
        }

        /// <summary>
        /// show an xml friendly error message on the phone
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        private static void showErrorOnPhone(string title, string message)
        {
            try
            {
                // HttpContext.Current is null outside a request, which throws here; the catch
                // below traces that.
                HttpContext context = HttpContext.Current;
                IPPhoneText txt = IPPhoneText.CreateText(IPPhoneClientType.Cisco, title, "", message);
                context.Response.Write(txt.toXML());
                // Expires -1 keeps the phone from caching the error, and Response.End stops the
                // rest of the page from writing.
                context.Response.Expires = -1;
                context.Response.End();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Critical Error. Message: " + ex.Message +
                    "\nStack: " + ex.StackTrace + " Unable to show error message to user. Title: " +
                    title + "\nMessage: " + message);
            }
        }

        /// <summary>
        /// Writes the XML object as the response body with content type text/xml. Expires is in
        /// minutes, so -1 means no caching and 5 allows five minutes. The response is flushed but
        /// not ended, so the caller can still write.
        /// </summary>
        public static void writeXMLToPhone(CiscoIPUIXml ciscoIPUIXml)
        {
            HttpContext context = HttpContext.Current;
            HttpResponse response = context.Response;
            response.ContentType = "text/xml";
            if (ciscoIPUIXml.imediateExpire)
            {
                response.Expires = -1;
            }
            else
            {
                response.Expires = 5;
            }
            response.Write(ciscoIPUIXml.ToString());
            response.Flush();
        }

        /// <summary>
        /// Menu overload: same headers, with the body taken from the menu's toXML through the
        /// IPPhoneMenu cast.
        /// </summary>
        public static void writeXMLToPhone(CiscoIPPhoneMenu menu)
        {
            HttpContext context = HttpContext.Current;
            HttpResponse response = context.Response;
            response.ContentType = "text/xml";
            if (menu.imediateExpire)
            {
                response.Expires = -1;
            }
            else 
            {
                response.Expires = 5;
            }
            response.Write((menu as IPPhoneMenu).toXML());
            response.Flush();
        }

        /// <summary>
        /// String overload: the caller sets the expiry directly, and the text is written as given.
        /// </summary>
        public static void writeXMLToPhone(string ciscoIPUIXml, bool immediateExpire)
        {
            HttpContext context = HttpContext.Current;
            HttpResponse response = context.Response;
            response.ContentType = "text/xml";
            if (immediateExpire)
            {
                response.Expires = -1;
            }
            else
            {
                response.Expires = 5;
            }
            response.Write(ciscoIPUIXml.ToString());
            response.Flush();
        }

        #endregion
    }
}
