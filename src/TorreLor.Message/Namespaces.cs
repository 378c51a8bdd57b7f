// Namespaces of the message library that the files import without using a type from them.
namespace TorreLor.Message.handler { }
namespace TorreLor.Message.type { }
namespace TorreLor.Message.ObjectModel { }
