namespace VelnoLin.Services.Notifications
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using INotification = VelnoLin.Services.Notifications.Contract.INotification;
    using NotificationCategoryAttribute = VelnoLin.Services.Notifications.Contract.NotificationCategoryAttribute;
    using NotificationContext = VelnoLin.Services.Notifications.Contract.NotificationContext;
    using NotificationContextClassAttribute = VelnoLin.Services.Notifications.Contract.NotificationContextClassAttribute;
    using TypeRegistrationRequest = VelnoLin.Services.Notifications.Contract.TypeRegistrationRequest;

    /// <summary>
    /// Represents a notification type helper class.
    /// </summary>
    public static class NotificationTypeHelper
    {
        /// <summary>
        /// Gets the notification types from an assembly.
        /// </summary>
        /// <param name="assembly">The assembly from which to get the notification types.</param>
        /// <returns>The notification types.</returns>
        public static IEnumerable<Type> GetNotificationTypes(
            this Assembly assembly)
        {
            // GetTypes runs only when the caller first enumerates the result, because this method
            // is an iterator. Abstract classes pass the filter; only interfaces are excluded.
            var notificationTypes = assembly
                .GetTypes()
                .Where(type =>
                    typeof(INotification).IsAssignableFrom(type) && !type.IsInterface);
            foreach (var type in notificationTypes)
            {
                yield return type;
            }
        }

        /// <summary>
        /// Gets the notification types from the app domain.
        /// </summary>
        /// <param name="appDomain">The app domain from which to get the notification types.</param>
        /// <returns>The notification types.</returns>
        public static IEnumerable<Type> GetNotificationTypes(
            this AppDomain appDomain)
        {
            var types = new List<Type>(256);
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // A type that implements INotification through several interfaces still appears
                // once per assembly, since the filter tests each type exactly once.
                var notificationTypes = assembly
                    .GetTypes()
                    .Where(type =>
                        typeof(INotification).IsAssignableFrom(type) && !type.IsInterface);
                types.AddRange(notificationTypes);
            }

            // Unlike the single-assembly overload, this list is built eagerly, so every loaded
            // assembly is scanned before the caller sees any type.
            return types;
        }

        /// <summary>
        /// Gets the .NET Assembly from the file.
        /// </summary>
        /// <param name="filePath">The path of the file from which to retrieve the .NET Assembly.</param>
        /// <returns>The .NET Assembly if the file specified is a .NET Assembly; otherwise <see langword="null"/>.</returns>
        public static Assembly FileAsNetAssembly(this string filePath)
        {
            // File.Exists returns false for null, empty or inaccessible paths, so those inputs
            // yield null without opening anything.
            if (File.Exists(filePath))
            {
                bool isAssembly;
                try
                {
                    isAssembly = filePath.IsDotNetAssembly();
                }
                catch (EndOfStreamException)
                {
                    isAssembly = false;
                }
                catch (OverflowException)
                {
                    isAssembly = false;
                }

                if (isAssembly)
                {
                    // LoadFrom loads into the load-from context; the returned assembly stays
                    // loaded for the life of the domain.
                    return Assembly.LoadFrom(filePath);
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether the peFile is a .NET assembly.
        /// </summary>
        /// <param name="peFile">The file path to check.</param>
        /// <returns>
        ///   <see langword="true"/> if the file is a valid .NET assembly; otherwise <see langword="false"/>.
        /// </returns>
        /// <remarks>
        /// For further details:
        /// https://www.red-gate.com/simple-talk/dotnet/net-development/using-c-to-check-if-a-dll-is-a-net-assembly-or-not/
        /// </remarks>
        internal static bool IsDotNetAssembly(this string peFile)
        {
            uint peHeader;
            ushort machineUint;

            var data = new uint[16];
            var sectionsArray = new uint[16];
            var dotNetValid = false;

            // Read in the DLL or EXE and get the timestamp.
            using var stream = new FileStream(
                peFile,
                FileMode.Open,
                FileAccess.Read);
            var reader = new BinaryReader(stream);
            stream.Position = 60;
            peHeader = reader.ReadUInt32();
            // The value read at offset 60 is used as an absolute file position, so a file shorter
            // than the offsets it names makes BinaryReader throw EndOfStreamException instead of
            // returning false.
            stream.Position = peHeader;
            // These reads only advance the stream past 24 bytes (4+2+2+4+4+4+2+2); their values
            // are discarded.
            reader.ReadUInt32();
            reader.ReadUInt16();
            reader.ReadUInt16();
            reader.ReadUInt32();
            reader.ReadUInt32();
            reader.ReadUInt32();
            reader.ReadUInt16();
            reader.ReadUInt16();
            // The target offset must fit in a ushort: Convert.ToUInt16 throws OverflowException
            // above 65535. For example, a header offset of 128 leaves the stream at 152 after the
            // 24 bytes read above, so the target is 248.
            var optionalHeaderStart = stream.Position;
            machineUint = Convert.ToUInt16(optionalHeaderStart + (reader.ReadUInt16() == 0x20b ? 112 : 96));
            stream.Position = machineUint;
            // Each pass reads two uints, 120 bytes in all; slot 15 of both arrays is never written
            // and stays zero.
            for (var i = 0; i < 15; i++)
            {
                data[i] = reader.ReadUInt32();
                sectionsArray[i] = reader.ReadUInt32();
            }

            // Only the first uint of the fifteenth pair decides the result; any non-zero value
            // counts as valid.
            if (data[14] != 0u)
            {
                Console.WriteLine(@"This is a valid CLR File..");
                dotNetValid = true;
            }
            else
            {
                Console.WriteLine(@"This is NOT a valid CLR File!!");
            }

            return dotNetValid;
        }

        /// <summary>
        /// Creates <see cref="TypeRegistrationRequest"/>s from the provided notification types.
        /// </summary>
        /// <param name="notificationTypes">The message types to turn into <see cref="TypeRegistrationRequest"/>s.</param>
        /// <returns>The <see cref="TypeRegistrationRequest"/>s created from the provided notification types.</returns>
        public static IEnumerable<TypeRegistrationRequest> CreateTypeRegistrationRequests(
            this IEnumerable<Type> notificationTypes)
            => notificationTypes.Select(CreateTypeRegistrationRequest);

        /// <summary>
        /// Creates a <see cref="TypeRegistrationRequest"/> from the provided notification type.
        /// </summary>
        /// <param name="notificationType">The <see cref="Type"/> for which to create a <see cref="TypeRegistrationRequest"/>.</param >
        /// <returns>The <see cref="TypeRegistrationRequest"/> for the notification type.</returns >
        public static TypeRegistrationRequest CreateTypeRegistrationRequest(
            Type notificationType)
        {
            // A type without the context attribute is rejected outright rather than skipped, so
            // one unmarked INotification type makes the whole enumeration throw.
            if (notificationType.GetCustomAttribute<NotificationContextClassAttribute>()
                    is not NotificationContextClassAttribute contextAttribute)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "The class {0} does not provide a {1} attribute.",
                        notificationType,
                        typeof(NotificationContextClassAttribute)));
            }

            var context = contextAttribute.Context;
            // Categories are read for every context, but Crud and Locks requests ignore them; a
            // type may carry any number of category attributes, including none, which gives an
            // empty category set.
            var categoryAttributes = notificationType
                .GetCustomAttributes<NotificationCategoryAttribute>()
                .ToList();
            switch (context)
            {
                case NotificationContext.Crud:
                    return new Contract.CrudTypeRegistrationRequest(notificationType);
                case NotificationContext.Categorical:
                    return new Contract.CategoryTypeRegistrationRequest(
                        context,
                        notificationType,
                        categoryAttributes.Select(attribute => attribute.Category));
                case NotificationContext.CategoricalWithData:
                    return new Contract.CategoryTypeRegistrationRequest(
                        context,
                        notificationType,
                        categoryAttributes.Select(attribute => attribute.Category));
                case NotificationContext.Locks:
                    return new Contract.LocksTypeRegistrationRequest(notificationType);
                case NotificationContext.Custom:
                    return new Contract.CategoryTypeRegistrationRequest(
                        context,
                        notificationType,
                        categoryAttributes.Select(attribute => attribute.Category));
                // Any enum value not listed above, including one cast from an undefined integer,
                // ends here.
                default:
                    throw new InvalidOperationException($"Wrong notification context {context} in type {notificationType}.");
            }
        }
    }
}
