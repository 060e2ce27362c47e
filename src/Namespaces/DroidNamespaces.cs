// A namespace the QR code dialog imports although the app's source uses none of its types; it is
// declared so the import resolves.
namespace Shared.Helper { }
