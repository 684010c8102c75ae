// Namespaces that the files import and take nothing from.
namespace CsvParser { }
