using System;

namespace VelnoLin.Api.DeviceService.V3.Types
{
	public interface IDeviceService
	{
		/// <summary>
		/// Gets a device by UID
		/// </summary>
		/// <param name="deviceUid">device UID</param>
		DeviceInfo TryGetDeviceByUid(string deviceUid);

		/// <summary>
		/// Gets a device by GUID
		/// </summary>
		/// <param name="guid">GUID</param>
		DeviceInfo TryGetDeviceByGuid(Guid guid);

		/// <summary>
		/// Gets all devices
		/// </summary>
		/// <param name="deviceTypeFilter">Optional device type filter to filter response</param>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
		DeviceInfo[] GetDevices(string deviceTypeFilter = null, bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Adds a new device to the database
		/// </summary>
		/// <param name="device">device to add, does not include mediaFileUIDList</param>
		/// <returns>Newly added device, including GUID.  Does not have any media associated with it.</returns>
		DeviceInfo AddDevice(NewDeviceInfo device);

		/// <summary>
		/// Change a device UID
		/// </summary>
		/// <param name="oldDeviceUid">old device UID to update</param>
		/// <param name="newDeviceUid">new device UID</param>
		void ChangeDeviceUid(string oldDeviceUid, string newDeviceUid);

		/// <summary>
		/// Deletes a device based on the device Guid
		/// </summary>
		/// <param name="device">Device Guid</param>
		void DeleteDevice(Guid device);

		/// <summary>
		/// Unarchives a deleted device based on the device Guid
		/// </summary>
		/// <param name="device">Device Guid</param>
		void UndeleteDevice(Guid device);

		/// <summary>
		/// Gets hardware sets
		/// </summary>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
		HardwareSetInfo[] GetHardwareSets(bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Gets hardware set by name
		/// </summary>
		/// <param name="name">hardware set name</param>
		HardwareSetInfo TryGetHardwareSetByName(string name);

		/// <summary>
		/// Gets hardware set by UID
		/// </summary>
		/// <param name="hardwareSetUId">hardware set UID</param>
		HardwareSetInfo TryGetHardwareSetByUid(string hardwareSetUId);

		/// <summary>
		/// Adds a new hardware set to the database
		/// </summary>
		/// <param name="hardwareSet">hardware set to add</param>
		/// <returns>Newly added hardware set, including GUID</returns>
		HardwareSetInfo AddHardwareSet(NewHardwareSetInfo hardwareSet);

		/// <summary>
		/// Updates a hardware set
		/// </summary>
		/// <param name="hardwareSet">hardware set GUID</param>
		/// <param name="hardwareSetInfo">updated hardware set info</param>
		void UpdateHardwareSet(Guid hardwareSet, UpdateHardwareSetInfo hardwareSetInfo);

		/// <summary>
		/// Deletes a hardware set based on the hardware GUID
		/// </summary>
		/// <param name="hardwareSet">hardware set Guid</param>
		void DeleteHardwareSet(Guid hardwareSet);

		/// <summary>
		/// Unarchives a deleted hardware set based on the hardware GUID
		/// </summary>
		/// <param name="hardwareSet">Hardware set Guid</param>
		void UndeleteHardwareSet(Guid hardwareSet);

		/// <summary>
		/// Gets hardware components
		/// </summary>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
		HardwareComponentInfo[] GetHardwareComponents(bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Gets hardware component by serial number
		/// </summary>
		/// <param name="serialNumber">hardware component serial number</param>
		HardwareComponentInfo[] GetHardwareComponentsBySerialNumber(string serialNumber);

		/// <summary>
		/// Gets hardware component by name
		/// </summary>
		/// <param name="name">hardware component name</param>
		HardwareComponentInfo TryGetHardwareComponentByName(string name);

		/// <summary>
		/// Adds a new hardware component to the database
		/// </summary>
		/// <param name="hardwareComponent">hardware component to add</param>
		/// <returns>Newly added component, including GUID</returns>
		HardwareComponentInfo AddHardwareComponent(NewHardwareComponentInfo hardwareComponent);

		/// <summary>
		/// Updates a hardware component
		/// </summary>
		/// <param name="hardwareComponent">component GUID</param>
		/// <param name="hardwareComponentInfo">updated hardware component info</param>
		void UpdateHardwareComponent(Guid hardwareComponent, UpdateHardwareComponentInfo hardwareComponentInfo);

		/// <summary>
		/// Deletes a component based on the component GUID
		/// </summary>
		/// <param name="hardwareComponent">component GUID</param>
		void DeleteHardwareComponent(Guid hardwareComponent);

		/// <summary>
		/// Unarchives a component based on the component GUID
		/// </summary>
		/// <param name="hardwareComponent">component GUID</param>
		void UndeleteHardwareComponent(Guid hardwareComponent);

		/// <summary>
		/// Gets quality checks
		/// </summary>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
		QualityCheckInfo[] GetQualityChecks(bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Gets quality check by GUID
		/// </summary>
		/// <param name="guid">quality check GUID</param>
		QualityCheckInfo TryGetQualityCheckByGuid(Guid guid);

		/// <summary>
		/// Gets acceptance quality checks
		/// </summary>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
		AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecks(bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Gets acceptance quality check by GUID
		/// </summary>
		/// <param name="guid">acceptance quality check GUID</param>
		AcceptanceQualityCheckInfo TryGetAcceptanceQualityCheckByGuid(Guid guid);

		/// <summary>
		/// Gets constancy quality checks
		/// </summary>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
		ConstancyQualityCheckInfo[] GetConstancyQualityChecks(bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Gets constancy quality check by GUID
		/// </summary>
		/// <param name="guid">constancy quality check GUID</param>
		ConstancyQualityCheckInfo TryGetConstancyQualityCheckByGuid(Guid guid);

		/// <summary>
		/// Gets acceptance quality checks by device
		/// </summary>
		/// <param name="device">device GUID</param>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
		AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByDevice(Guid device, bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Gets acceptance quality checks by hardware set
		/// </summary>
		/// <param name="hwSet">HW set GUID</param>
		/// <param name="includeDeleted">flag to specify including deleted objects</param>
		/// <param name="includeInactive">flag to include objects not marked in service</param>
        AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByHardwareSet(Guid hwSet, bool includeDeleted = false, bool includeInactive = false);

		/// <summary>
		/// Adds an acceptance quality check to the database
		/// </summary>
		/// <param name="acceptanceQualityCheck">acceptance quality check to add</param>
		/// <returns>Newly added acceptance quality check, including GUID</returns>
		AcceptanceQualityCheckInfo AddAcceptanceQualityCheck(NewAcceptanceQualityCheckInfo acceptanceQualityCheck);

		/// <summary>
		/// Adds a constancy quality check to the database
		/// </summary>
		/// <param name="constancyQualityCheck">constancy quality check to add</param>
		/// <returns>Newly added constancy quality check, including GUID</returns>
		ConstancyQualityCheckInfo AddConstancyQualityCheck(NewConstancyQualityCheckInfo constancyQualityCheck);

		/// <summary>
		/// Deletes a quality check based on the quality check GUID
		/// </summary>
		/// <param name="qualityCheck">quality check Guid</param>
		void DeleteQualityCheck(Guid qualityCheck);

		/// <summary>
		/// Unarchives a deleted quality check based on the quality check GUID
		/// </summary>
		/// <param name="qualityCheck">Quality check Guid</param>
		void UndeleteQualityCheck(Guid qualityCheck);

		/// <summary>
		/// Updates a quality check
		/// </summary>
		/// <param name="qualityCheckGuid">quality check GUID</param>
		/// <param name="qualityCheckUpdateRequest">updated quality check info</param>
		void UpdateQualityCheck(Guid qualityCheckGuid, QualityCheckUpdateRequest qualityCheckUpdateRequest);

		/// <summary>
		/// Associates a hardware set to a component
		/// </summary>
		/// <param name="hardwareSet">hardware set GUID</param>
		/// <param name="hardwareComponent">component GUID</param>
		void AssociateHardwareSetToComponent(Guid hardwareSet, Guid hardwareComponent);

		/// <summary>
		/// Removes an association of a hardware set to a component
		/// based on an existing association
		/// </summary>
		/// <param name="hardwareSet">hardware set GUID</param>
		/// <param name="hardwareComponent">component GUID</param>
		void RemoveHardwareSetToComponentAssociation(Guid hardwareSet, Guid hardwareComponent);

		/// <summary>
		/// Associate media object to quality check, as long as they are already associated with the
		/// same top-level device
		/// </summary>
		/// <param name="rootMedia">GUID of the object that existing media is associated to,
		/// ironically, this search is actually performed against the root media object, regardless
		/// of which object is provided.</param>
		/// <param name="qualityCheck">Quality Check that media is to be associated to</param>
		void AssociateMediaToQualityCheck(Guid rootMedia, Guid qualityCheck);
	}
}
