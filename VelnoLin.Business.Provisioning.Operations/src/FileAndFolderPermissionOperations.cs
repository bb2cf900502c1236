using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Grants (or denies) accounts rights on folders and files and switches folders' inheritance
    /// of their parent's rights.
    /// </summary>
    public static class FileAndFolderPermissionOperations
    {
        /// <summary>
        /// Applies every descriptor. A folder or file that is missing (and is not to be created) is
        /// skipped with a warning; a descriptor that cannot be applied is reported in errors. Only
        /// a missing permission object or cancellation throws.
        /// </summary>
        public static void CheckSetFileAndFolderPermission(IFileAndFolderPermission permission, out IList<string> warnings, out IList<string> errors, CancellationToken cancellationToken)
        {
            // Checked before the lists are touched, so a null permission never leaves the out
            // lists unassigned with a half-done run.
            if (permission == null) throw new ArgumentNullException(nameof(permission));

            warnings = new List<string>();
            errors = new List<string>();

            // A null list counts as empty. Folder rules are applied first, then inheritance
            // changes, then file rules, all on the same warnings and errors.
            foreach (var descriptor in permission.FolderCredentialDescriptors ?? new CredentialDescriptor[0])
            {
                // Cancellation ends the whole run, and whatever was applied before stays applied.
                cancellationToken.ThrowIfCancellationRequested();
                Apply(descriptor.Folder, descriptor.CreateFolderIfNotExists, warnings, errors, directory =>
                {
                    var security = directory.GetAccessControl();
                    // The rule is added to the folder's existing rules rather than replacing them.
                    // The inheritance flags with PropagationFlags.None make it apply to the
                    // folder, its subfolders and its files.
                    security.AddAccessRule(new FileSystemAccessRule(
                        descriptor.WindowsAccountDescriptor.ToSecurityIdentifier(),
                        descriptor.FileSystemRights,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        descriptor.Action == CredentialAction.Deny ? AccessControlType.Deny : AccessControlType.Allow));
                    directory.SetAccessControl(security);
                    return $"{descriptor.Action} {descriptor.FileSystemRights} on '{descriptor.Folder}' for {descriptor.WindowsAccountDescriptor}.";
                });
            }

            foreach (var descriptor in permission.FolderCredentialInheritanceDescriptors ?? new CredentialInheritanceDescriptor[0])
            {
                cancellationToken.ThrowIfCancellationRequested();
                Apply(descriptor.Folder, descriptor.CreateFolderIfNotExists, warnings, errors, directory =>
                {
                    var security = directory.GetAccessControl();
                    // Any value other than RemoveIfExists switches inheritance on.
                    var protect = descriptor.InheritanceAdjustment == CredentialInheritance.RemoveIfExists;
                    // Removing the inheritance keeps the inherited rights as explicit copies.
                    security.SetAccessRuleProtection(protect, true);
                    // When protect is false, the second argument of SetAccessRuleProtection has no
                    // effect and the parent's rules flow in again.
                    directory.SetAccessControl(security);
                    return $"Inheritance on '{descriptor.Folder}' {(protect ? "removed" : "enabled")}.";
                });
            }

            foreach (var descriptor in permission.FileCredentialDescriptors ?? new FileCredentialDescriptor[0])
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Unlike folders, a missing file is never created; it only gives a warning.
                if (!File.Exists(descriptor.File))
                {
                    warnings.Add($"The file '{descriptor.File}' does not exist; its rights were not set.");
                    continue;
                }

                try
                {
                    var file = new FileInfo(descriptor.File);
                    var security = file.GetAccessControl();
                    // No inheritance flags are given because a file has no children, so the rule
                    // covers only this file.
                    security.AddAccessRule(new FileSystemAccessRule(descriptor.WindowsAccountDescriptor.ToSecurityIdentifier(), descriptor.FileSystemRights,
                        descriptor.Action == CredentialAction.Deny ? AccessControlType.Deny : AccessControlType.Allow));
                    file.SetAccessControl(security);
                }
                catch (Exception exception) when (!(exception is OperationCanceledException))
                {
                    errors.Add($"The rights on the file '{descriptor.File}' could not be set. {exception.Message}");
                }
            }
        }

        /// <summary>
        /// Gives each account its rights on the folder, inherited by the folder's subfolders and files.
        /// </summary>
        internal static void AddInheritedFolderRights(string folder, IEnumerable<ShareCredentialDescriptor> credentials)
        {
            // No catch here: a missing folder or a failed write goes to the caller. With no
            // credentials the unchanged security is still written back.
            var security = Directory.GetAccessControl(folder);
            foreach (var credential in credentials)
            {
                security.AddAccessRule(new FileSystemAccessRule(credential.WindowsAccountDescriptor.ToSecurityIdentifier(), credential.FileSystemRights,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, credential.AccessControlType));
            }

            // All rules are written in one call, so either all or none reach the folder.
            Directory.SetAccessControl(folder, security);
        }

        /// <summary>
        /// Runs one folder change. A missing folder is either skipped with a warning or created
        /// first. Any failure except cancellation becomes an error line, so the other descriptors
        /// still run.
        /// </summary>
        private static void Apply(string folder, bool createIfNotExists, IList<string> warnings, IList<string> errors, Func<DirectoryInfo, string> apply)
        {
            try
            {
                var directory = new DirectoryInfo(folder);
                if (!directory.Exists)
                {
                    if (!createIfNotExists)
                    {
                        warnings.Add($"The folder '{folder}' does not exist; its rights were not set.");
                        return;
                    }

                    // The new folder first inherits its parent's rights, and the change is then
                    // made on top of them.
                    directory.Create();
                }

                apply(directory);
            }
            catch (Exception exception) when (!(exception is OperationCanceledException))
            {
                errors.Add($"The rights on the folder '{folder}' could not be set. {exception.Message}");
            }
        }
    }
}
