namespace GameEnums
{
}

namespace PublicSDK
{
}

namespace Helpers.Localization
{
}
