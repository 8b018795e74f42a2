/*
 * Loads and saves LTDCX3 device sessions to a file through DeviceSession, turning failures into
 * return values instead of exceptions. Load has three outcomes. On success it returns the
 * session's own result. It returns false when the file is missing or an error was logged. It
 * returns null when there is no device or the user declines a device-type mismatch. On a mismatch
 * the dialog service asks the user and, on approval, the load is retried on the same
 * DeviceSession. Save returns true only when DeviceSession.Save completes without throwing.
 */
using TelneVia.Common.Services.Interfaces;
using TelneVia.Devices.Ltdcx3;
using TelneVia.LtdcX3Dashboard.Models;
using TelneVia.LtdcX3Dashboard.Services.Interfaces;
using TelneVia.Usb;
using System;
using System.IO;
using System.Windows;

namespace TelneVia.LtdcX3Dashboard.Services
{
    /// <summary>
    /// Provides events and methods for handling of LTDCX3 device sessions
    /// </summary>
    public class SessionService : ISessionService
    {
        #region SessionService - Services

        private INotificationService NotificationService { get; }
        private IDialogService DialogService { get; }

        #endregion

        #region SessionService - Constructor

        public SessionService(
            INotificationService notificationService,
            IDialogService dialogService)
        {
            NotificationService = notificationService;
            DialogService = dialogService;
        }

        #endregion

        #region SessionService - Methods

        /// <inheritdoc />
        public bool? Load(Ltdcx3 deviceInterface, string filePath)
        {
            // A null device skips all work and yields null, the same value as a declined mismatch,
            // so the result alone cannot tell the two apart.
            if (deviceInterface != null)
            {
                try
                {
                    if (File.Exists(filePath))
                    {
                        DeviceSession deviceSession = new DeviceSession(deviceInterface, filePath);
                        try
                        {
                            return deviceSession.Load();
                        }
                        catch (TelneViaUsbException ex)
                        {
                            if (ex.Code == TelneViaUsbException.ErrorCode.DeviceTypeMismatch)
                            {
                                // Device type in sessions file does not match with connected device type. However, the issue can be resolved if accepted by the user

                                if (DialogService.Confirm(
                                    Localization.Strings.DialogLoadSessionChipTypeMismatchMessage,
                                    Localization.Strings.DialogLoadSessionChipTypeMismatchTitle,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question,
                                    MessageBoxResult.Yes,
                                    MessageBoxResult.No))
                                {
                                    // The retry runs inside this catch block, so an exception from
                                    // it leaves the inner handler and is caught by the outer
                                    // handlers below, which log it and return false.
                                    return deviceSession.Load();
                                }
                                // Declining the prompt returns null, which keeps a cancelled load
                                // distinct from the false returned for errors.
                                return null;
                            }
                            else
                            {
                                // Any other USB error code goes on to the outer catch, which logs
                                // it and returns false.
                                throw ex;
                            }
                        }
                    }
                    else
                    {
                        // A missing file is the only failure reported to the user here; the other
                        // failures are only logged.
                        NotificationService.Error(string.Format(Localization.Strings.ErrorFileNotFoundMessage, filePath),
                            Localization.Strings.ErrorFileNotFoundTitle);
                        return false;
                    }
                }
                catch(TelneViaUsbException ex)
                {
                    TelviTia.Shepherd.Logging.Log.Exception(ex);
                    return false;
                }
                catch(Exception ex)
                {
                    TelviTia.Shepherd.Logging.Log.Exception(ex);
                    return false;
                }
            }
            return null;
        }

        /// <inheritdoc />
        public bool Save(Ltdcx3 deviceInterface, string filePath)
        {
            // A null device returns false without touching the file, and any exception from
            // building the session or saving it is logged and also yields false.
            if (deviceInterface != null)
            {
                try
                {
                    DeviceSession deviceSession = new DeviceSession(deviceInterface, filePath);
                    deviceSession.Save();
                    return true;
                }
                catch (Exception ex)
                {
                    TelviTia.Shepherd.Logging.Log.Exception(ex);
                }
            }
            return false;
        }

        #endregion
    }
}
