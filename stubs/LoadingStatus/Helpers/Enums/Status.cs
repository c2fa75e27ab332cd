// Stand-in for the outside LoadingStatus library: result of a loading step, with its colour and text.
using LoadingStatus.Helpers.Enums.Attributes;

namespace LoadingStatus.Helpers.Enums
{
    public enum Status
    {
        [StatusValue("#1E88E5", "Ожидание")]
        Info,

        [StatusValue("#43A047", "Успешно")]
        Success,

        [StatusValue("#FB8C00", "Частично успешно")]
        PartiallySuccess,

        [StatusValue("#E53935", "Ошибка")]
        Error
    }
}
