// Several popup handlers import DataBuilder; none of its types is part of this build.
namespace DataBuilder
{
}
