namespace Evvovik.ExportModule.EMailExport;

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

using VelnoLin.Fundamentals.Logging.Contracts;

using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

using Application = Microsoft.Office.Interop.Outlook.Application;
using ILogger = VelnoLin.Fundamentals.Logging.Contracts.ILogger;

/// <summary>
/// Handles the communications with Microsoft Outlook, if installed.
/// </summary>
public class OutlookGateway
{
    private readonly ILogger _logger;
    private readonly IConfirmMessageController _confirmMessageController;

    private bool? _outlookProfileConfigured;

    public OutlookGateway(ILoggerService loggerService, IConfirmMessageController confirmMessageController)
    {
        _logger = loggerService.GetLogger(GetType());

        _confirmMessageController = confirmMessageController;
    }

    /// <summary>
    ///     Compose a mail with the given attachment in outlook
    /// </summary>
    /// <param name="attachmentFiles">The absolute path to the attachment file.</param>
    internal void ComposeMail(IList<string> attachmentFiles)
    {
        try
        {
            // The CLSID is the COM class of the Outlook application; if Outlook is not registered,
            // the type lookup or activation throws and the outer catch shows the generic error.
            Type outlookType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
            Application outlook = (Application)Activator.CreateInstance(outlookType);
            _MailItem mailItem = outlook.CreateItem(OlItemType.olMailItem)
                as _MailItem;

            // Null check
            if (mailItem is null)
            {
                throw new Exception("Could not create mail item");
            }

            try
            {
                // Add the attached files
                attachmentFiles.ForEach((file, index) => mailItem.Attachments.Add(file, 1, index + 1, file));
            }
            catch (Exception attachException)
            {
                // Aggregate throws on an empty list; the outer catch then logs it and shows the
                // generic error instead.
                string resultString = attachmentFiles.Aggregate((string1, string2) => string1 + "\n" + string2);
                _logger.Error($"MAIL - Attachment error - The following files couldn't be attached:\n{resultString}", attachException);
                _confirmMessageController.Show(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(Resources.EMailExport_ErrorMessage_AttachmentsTooBig));

                // Returning here skips Display, so the half-built mail stays hidden.
                return;
            }

            // Displaying the item leaves sending to the user.
            mailItem.Display(Type.Missing);
        }
        catch (Exception exception)
        {
            _logger.Error("MAIL - Error creating mail in outlook", exception);
            _confirmMessageController.Show(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(Resources.EMailExport_ErrorMessage_Generic));
        }
    }

    /// <summary>
    /// The result is cached in _outlookProfileConfigured, so Outlook and the registry are probed at
    /// most once per instance unless the overrule forces true.
    /// </summary>
    internal bool IsOutlookProfileConfigured(bool forceDetectionOverrule)
    {
        // If there is need to overrule the detection, skip it and jump directly to the settings set
        if (forceDetectionOverrule)
        {
            _logger.Info($"User disabled outlook profile check => {nameof(IsOutlookProfileConfigured)} is always true.");
            // Once set, the cached true persists even if later calls pass false.
            _outlookProfileConfigured = true;
        }

        if (_outlookProfileConfigured is not null)
        {
            return _outlookProfileConfigured.Value;
        }

        NameSpace nS;

        try
        {
            // Create Outlook application
            Type outlookType = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
            Application outlook = (Application)Activator.CreateInstance(outlookType);

            _logger.Info($"Outlook version {outlook.Version} detected.");

            // Accessing the MAPI namespace is the most reliable way to determine if Outlook is configured for use.
            nS = outlook.GetNamespace("MAPI");
        }
        catch
        {
            _logger.Info("No Outlook installation found.");
            _outlookProfileConfigured = false;

            return false;
        }

        // Check if a valid accessible profile is in the registry
        if (!AccessibleProfileFound())
        {
            _outlookProfileConfigured = false;
            _logger.Info("No Outlook profile found or accessible in registry.");

            return _outlookProfileConfigured.Value;
        }

        // Check if Outlook has one or more accounts
        _outlookProfileConfigured = nS?.Accounts?.Count > 0;

        _logger.Info($"Outlook profile detected - {_outlookProfileConfigured.Value}");

        return _outlookProfileConfigured.Value;
    }

    /// <summary>
    /// This will check if a accessible e-mail profile exists in the Registry
    /// </summary>
    private static bool AccessibleProfileFound()
    {
        bool profileFound;

        try
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles");
            RegistryKey officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\");

            // An absent or empty profiles key falls back to the per-version Office keys.
            if (key is null || key.SubKeyCount <= 0)
            {
                profileFound = ProfileFrom2013Found(officeKey);
            }
            else
            {
                profileFound = true;
            }
        }
        catch
        {
            profileFound = false;
        }

        return profileFound;
    }

    /// <summary>
    /// This will check if a accessible e-mail profile from an office 2013 installation exists in the registry
    /// </summary>
    private static bool ProfileFrom2013Found(object keyFrom2013)
    {
        if (keyFrom2013 is not RegistryKey keyFrom2013Cast)
        {
            return false;
        }

        return keyFrom2013Cast.GetSubKeyNames().Any(name => keyFrom2013Cast.OpenSubKey(string.Format(@"{0}\Outlook\Profiles", name))?.SubKeyCount > 0);
    }
}
