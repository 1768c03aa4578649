/*
 * Stand-in for the AIR runtime's C API (FlashRuntimeExtensions), which can't be had here. It holds
 * the calls that the extension, the launcher and the tests make: ActionScript values (booleans,
 * numbers, UTF-8 strings), objects with properties, arrays, and status events, which it hands to
 * the listener that the launcher registers. A NULL FREObject stands for ActionScript's null.
 * Objects live until the process ends.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef enum {
    FRE_OK = 0,
    FRE_NO_SUCH_NAME = 1,
    FRE_INVALID_OBJECT = 2,
    FRE_TYPE_MISMATCH = 3,
    FRE_ACTIONSCRIPT_ERROR = 4,
    FRE_INVALID_ARGUMENT = 5,
    FRE_READ_ONLY = 6,
    FRE_WRONG_THREAD = 7,
    FRE_ILLEGAL_STATE = 8,
    FRE_INSUFFICIENT_MEMORY = 9
} FREResult;

typedef enum {
    FRE_TYPE_OBJECT = 0,
    FRE_TYPE_NUMBER = 1,
    FRE_TYPE_STRING = 2,
    FRE_TYPE_BYTEARRAY = 3,
    FRE_TYPE_ARRAY = 4,
    FRE_TYPE_VECTOR = 5,
    FRE_TYPE_BITMAPDATA = 6,
    FRE_TYPE_BOOLEAN = 7,
    FRE_TYPE_NULL = 8
} FREObjectType;

typedef struct Value Value;
typedef Value* FREObject;
typedef void* FREContext;

typedef struct Property {
    char* name;
    Value* value;
    struct Property* next;
} Property;

struct Value {
    FREObjectType type;
    double number;        /* numbers, and booleans as 0 or 1 */
    char* string;         /* NUL-terminated UTF-8 */
    uint32_t length;      /* bytes of the string, or elements of the array */
    Value** elements;
    Property* properties;
};

typedef void (*StatusEventListener)(FREContext ctx, const uint8_t* code, const uint8_t* level);

static StatusEventListener listener;

static FREResult newValue(FREObjectType type, double number, FREObject* object)
{
    if (object == NULL)
        return FRE_INVALID_ARGUMENT;
    *object = calloc(1, sizeof(Value));
    (*object)->type = type;
    (*object)->number = number;
    return FRE_OK;
}

FREResult FRENewObjectFromBool(uint32_t value, FREObject* object)
{
    return newValue(FRE_TYPE_BOOLEAN, value != 0, object);
}

FREResult FRENewObjectFromInt32(int32_t value, FREObject* object)
{
    return newValue(FRE_TYPE_NUMBER, value, object);
}

FREResult FRENewObjectFromDouble(double value, FREObject* object)
{
    return newValue(FRE_TYPE_NUMBER, value, object);
}

/* length counts the bytes of value without a terminator; a terminator within it ends the string. */
FREResult FRENewObjectFromUTF8(uint32_t length, const uint8_t* value, FREObject* object)
{
    if (value == NULL || newValue(FRE_TYPE_STRING, 0, object) != FRE_OK)
        return FRE_INVALID_ARGUMENT;
    (*object)->string = calloc(length + 1, 1);
    memcpy((*object)->string, value, length);
    (*object)->length = strlen((*object)->string);
    return FRE_OK;
}

/* Only the classes Object and Array, without constructor arguments. */
FREResult FRENewObject(const uint8_t* className, uint32_t argc, FREObject argv[], FREObject* object, FREObject* thrownException)
{
    if (className == NULL)
        return FRE_INVALID_ARGUMENT;
    if (strcmp((const char*)className, "Object") == 0)
        return newValue(FRE_TYPE_OBJECT, 0, object);
    if (strcmp((const char*)className, "Array") == 0)
        return newValue(FRE_TYPE_ARRAY, 0, object);
    return FRE_NO_SUCH_NAME;
}

FREResult FREGetObjectType(FREObject object, FREObjectType* objectType)
{
    if (objectType == NULL)
        return FRE_INVALID_ARGUMENT;
    *objectType = object == NULL ? FRE_TYPE_NULL : object->type;
    return FRE_OK;
}

static FREResult check(FREObject object, FREObjectType type, int haveOut)
{
    if (!haveOut)
        return FRE_INVALID_ARGUMENT;
    if (object == NULL)
        return FRE_INVALID_OBJECT;
    return object->type == type ? FRE_OK : FRE_TYPE_MISMATCH;
}

FREResult FREGetObjectAsBool(FREObject object, uint32_t* value)
{
    FREResult result = check(object, FRE_TYPE_BOOLEAN, value != NULL);
    if (result == FRE_OK)
        *value = object->number != 0;
    return result;
}

/* A number is an int only when it is whole and within int's range. */
FREResult FREGetObjectAsInt32(FREObject object, int32_t* value)
{
    FREResult result = check(object, FRE_TYPE_NUMBER, value != NULL);
    if (result != FRE_OK)
        return result;
    if (object->number != (double)(int32_t)object->number)
        return FRE_TYPE_MISMATCH;
    *value = (int32_t)object->number;
    return FRE_OK;
}

FREResult FREGetObjectAsDouble(FREObject object, double* value)
{
    FREResult result = check(object, FRE_TYPE_NUMBER, value != NULL);
    if (result == FRE_OK)
        *value = object->number;
    return result;
}

/* The length is that of the bytes without the terminator that follows them. */
FREResult FREGetObjectAsUTF8(FREObject object, uint32_t* length, const uint8_t** value)
{
    FREResult result = check(object, FRE_TYPE_STRING, value != NULL && length != NULL);
    if (result != FRE_OK)
        return result;
    *length = object->length;
    *value = (const uint8_t*)object->string;
    return FRE_OK;
}

static Property* findProperty(FREObject object, const uint8_t* propertyName)
{
    Property* property = object->properties;
    while (property != NULL && strcmp(property->name, (const char*)propertyName) != 0)
        property = property->next;
    return property;
}

FREResult FREGetObjectProperty(FREObject object, const uint8_t* propertyName, FREObject* propertyValue, FREObject* thrownException)
{
    Property* property;
    if (propertyName == NULL || propertyValue == NULL)
        return FRE_INVALID_ARGUMENT;
    if (object == NULL)
        return FRE_INVALID_OBJECT;
    property = findProperty(object, propertyName);
    if (property == NULL)
        return FRE_NO_SUCH_NAME;
    *propertyValue = property->value;
    return FRE_OK;
}

FREResult FRESetObjectProperty(FREObject object, const uint8_t* propertyName, FREObject propertyValue, FREObject* thrownException)
{
    Property* property;
    if (propertyName == NULL)
        return FRE_INVALID_ARGUMENT;
    if (object == NULL)
        return FRE_INVALID_OBJECT;
    if (object->type != FRE_TYPE_OBJECT)
        return FRE_TYPE_MISMATCH;
    property = findProperty(object, propertyName);
    if (property == NULL) {
        property = calloc(1, sizeof(Property));
        property->name = strdup((const char*)propertyName);
        property->next = object->properties;
        object->properties = property;
    }
    property->value = propertyValue;
    return FRE_OK;
}

FREResult FREGetArrayLength(FREObject arrayOrVector, uint32_t* length)
{
    FREResult result = check(arrayOrVector, FRE_TYPE_ARRAY, length != NULL);
    if (result == FRE_OK)
        *length = arrayOrVector->length;
    return result;
}

FREResult FREGetArrayElementAt(FREObject arrayOrVector, uint32_t index, FREObject* value)
{
    FREResult result = check(arrayOrVector, FRE_TYPE_ARRAY, value != NULL);
    if (result != FRE_OK)
        return result;
    if (index >= arrayOrVector->length)
        return FRE_INVALID_ARGUMENT;
    *value = arrayOrVector->elements[index];
    return FRE_OK;
}

/* Setting past the end grows the array, with nulls in between, as in ActionScript. */
FREResult FRESetArrayElementAt(FREObject arrayOrVector, uint32_t index, FREObject value)
{
    FREResult result = check(arrayOrVector, FRE_TYPE_ARRAY, 1);
    if (result != FRE_OK)
        return result;
    if (index >= arrayOrVector->length) {
        arrayOrVector->elements = realloc(arrayOrVector->elements, (index + 1) * sizeof(Value*));
        memset(arrayOrVector->elements + arrayOrVector->length, 0, (index + 1 - arrayOrVector->length) * sizeof(Value*));
        arrayOrVector->length = index + 1;
    }
    arrayOrVector->elements[index] = value;
    return FRE_OK;
}

/* The launcher's hook, in the place of AIR's event queue: it receives every status event. */
void FRESetStatusEventListener(StatusEventListener statusEventListener)
{
    listener = statusEventListener;
}

FREResult FREDispatchStatusEventAsync(FREContext ctx, const uint8_t* code, const uint8_t* level)
{
    if (ctx == NULL || code == NULL || level == NULL)
        return FRE_INVALID_ARGUMENT;
    if (listener != NULL)
        listener(ctx, code, level);
    return FRE_OK;
}
