/*
 * Immutable holder of a media name whose equality and hash code are based on that name alone.
 */
namespace VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
public class MediaInfoDto
{
    private readonly string _name;

    public MediaInfoDto(string name)
    {
        _name = name;
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        MediaInfoDto otherInfo = (MediaInfoDto)obj;
        // String equality is ordinal, so names that differ only in case are unequal, and two null
        // names compare equal.
        return Name == otherInfo.Name;
    }

    public override int GetHashCode()
    {
        string theName = Name;
        if (theName != null)
        {
            return theName.GetHashCode();
        }
        // A null name hashes to 0, which keeps instances with null names consistent with Equals.
        return 0;
    }
}
