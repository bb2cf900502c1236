/*
 * Checks a view model's media share settings and returns a user-facing error message, or an empty
 * string when every check passes. Validate first checks the share path text. It then relies on the
 * MediaShare object's own validity. For writable local shares it also requires a subfolder and a
 * fixed drive. Last, it asks the callback given at construction whether the share collides with
 * one already in use. IsFixedDrive finds the drive's type by walking WMI associations from disk to
 * partition to logical disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;

using Evvovik.Business.Provisioning.Controllers;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Installation.Common.Validators
{
    public class MediaShareValidator
    {
        /// <summary>
        /// Called last, and only when the share is otherwise valid; true yields the already-in-use
        /// message.
        /// </summary>
        private readonly Func<bool> _areMediaShareEquals;
        private readonly ServerProvisioningMessageResolver _messageResolver;

        private readonly Regex _netBiosRegex = new Regex(@"^[\w!@#$%^()\-'{}\.~]{1,15}$", RegexOptions.Compiled);

        public MediaShareValidator(Func<bool> areMediaShareEquals)
        {
            _areMediaShareEquals = areMediaShareEquals ?? throw new ArgumentNullException(nameof(areMediaShareEquals));
            _messageResolver = new ServerProvisioningMessageResolver();
        }

        public string Validate(IMediaShareValidation mediaShareViewModel)
        {
            return DoValidate(mediaShareViewModel);
        }

        private string DoValidate(IMediaShareValidation mediaShareViewModel)
        {
            bool isReadOnly = mediaShareViewModel.IsReadOnly;
            bool isLocalMediaShare = mediaShareViewModel.IsLocalMediaShareOption;
            string mediaSharePath = mediaShareViewModel.MediaSharePath;

            // A path problem wins over everything else: a non-empty message returns before the
            // MediaShare object is examined.
            string pathValidation = ValidateMediaSharePath(isReadOnly, isLocalMediaShare, mediaSharePath);
            if (!string.IsNullOrEmpty(pathValidation))
            {
                return pathValidation;
            }

            MediaShare mediaShare = mediaShareViewModel.MediaShare;
            if (mediaShare.IsValid)
            {
                if (isLocalMediaShare && !isReadOnly)
                {
                    // A writable local share must name at least one folder below the drive, so a
                    // bare drive root is rejected.
                    if (mediaShare.LocalPath.Folders.ToList().Count <= 0)
                    {
                        return Resources.StepMediaShareErrorFolderRequired;
                    }

                    // Checked only after the folder requirement has passed.
                    if (!IsFixedDrive(mediaShare.LocalPath.Drive))
                    {
                        return Resources.StepMediaShareErrorNotFixedDrive;
                    }
                }

                if (_areMediaShareEquals())
                {
                    return Resources.StepMediaShareErrorAlreadyInUse;
                }

                return string.Empty;
            }

            // An invalid MediaShare carries its own error descriptor, which the resolver turns
            // into the displayed text.
            return _messageResolver.ResolveUserMessageFrom(mediaShare.ErrorDescriptor);
        }

        public static bool IsFixedDrive(string localPathDrive)
        {
            // Nested queries: each physical disk, then its partitions, then the logical disks on
            // each partition. True on the first logical disk whose DeviceId matches and whose
            // parent disk reports fixed media.
            var deviceList = new ManagementObjectSearcher("select * from Win32_DiskDrive");
            foreach (ManagementObject diskDrive in deviceList.Get())
            {
                var sqlPart = new ManagementObjectSearcher("associators of {" + diskDrive.Path.RelativePath + "} where AssocClass = Win32_DiskDriveToDiskPartition");
                foreach (ManagementObject diskPartition in sqlPart.Get())
                {
                    var sqlLog = new ManagementObjectSearcher("associators of {" + diskPartition.Path.RelativePath + "} where AssocClass = Win32_LogicalDiskToPartition");
                    foreach (ManagementObject logicalDisk in sqlLog.Get())
                    {
                        string mediaType = Convert.ToString(diskDrive.Properties["MediaType"].Value);
                        // Equals is ordinal and case-sensitive, so the drive must be passed in the
                        // form WMI reports: "C:" matches DeviceId "C:", while "c:" does not.
                        if (Convert.ToString(logicalDisk.Properties["DeviceId"].Value).Equals(localPathDrive) &&
                            mediaType == "Fixed hard disk media")
                        {
                            return true;
                        }
                    }
                }
            }
            // A letter with no matching logical disk on a fixed physical disk, including one that
            // does not exist, gives false.
            return false;
        }

        private string ValidateMediaSharePath(bool isReadOnly, bool isLocalMediaShare, string mediaSharePath)
        {
            // Read-only shares skip all path checks.
            if (isReadOnly)
            {
                return string.Empty;
            }

            if (!isLocalMediaShare)
            {
                // A null path is matched as empty, which the regex's one-character minimum
                // rejects.
                if (!_netBiosRegex.IsMatch(mediaSharePath ?? string.Empty))
                {
                    return Resources.StepMediaShareErrorInvalidServerName;
                }
            }

            // A remote server name that turns out to be this machine is refused for the remote
            // option.
            if (!isLocalMediaShare && NetworkHostHandler.IsOnLocalHostFast(mediaSharePath))
            {
                return Resources.StepMediaShareErrorRemoteServerNameIsInvalid;
            }

            return string.Empty;
        }
    }
}
