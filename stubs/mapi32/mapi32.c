/*
 * Stand-in for the user's MAPI mail client (mapi32), for machines without one.
 *
 * It takes MAPISendMail and, instead of sending, appends the message to a
 * plain-text mailbox file whose path is read from the environment variable
 * MAPI_MAILBOX: the recipients, subject, body, and each attachment's shown
 * name with its whole content (copied byte for byte from its PathName).
 * Build with `make` in this folder; Mono's DllImport("mapi32") finds the
 * resulting libmapi32.so next to the calling assembly.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11

/* Field for field the structs that MailSender marshals (sequential, ANSI strings). */
typedef struct
{
	uint32_t reserved;
	uint32_t recip_class;
	const char *name;
	const char *address;
	uint32_t eid_size;
	void *entry_id;
} MapiRecipient;

typedef struct
{
	uint32_t reserved;
	int32_t flags;
	int32_t position;
	const char *path_name;
	const char *file_name;
	int32_t file_type;
} MapiFileDescriptor;

typedef struct
{
	uint32_t reserved;
	const char *subject;
	const char *body;
	const char *message_type;
	const char *date_received;
	const char *conversation_id;
	uint32_t flags;
	MapiRecipient *originator;
	uint32_t recip_count;
	MapiRecipient *recips;
	uint32_t file_count;
	MapiFileDescriptor *files;
} MapiMessage;

static const char *text(const char *s)
{
	return s ? s : "";
}

uint32_t MAPISendMail(void *session, void *hwnd, MapiMessage *m, uint32_t flags, uint32_t reserved)
{
	static const char *kind[] = { "From", "To", "Cc", "Bcc" };
	const char *mailbox = getenv("MAPI_MAILBOX");
	char *mail = NULL;
	size_t size = 0;
	FILE *out;
	uint32_t i;

	if (!mailbox)
		return MAPI_E_FAILURE;
	/* The whole message is put together first, so that a failure appends nothing. */
	out = open_memstream(&mail, &size);
	fprintf(out, "From %s\n", m->originator ? text(m->originator->address) : "-");
	fprintf(out, "Recipients: %u\n", m->recip_count);
	for (i = 0; i < m->recip_count; i++)
		fprintf(out, "%s: %s <%s>\n", m->recips[i].recip_class < 4 ? kind[m->recips[i].recip_class] : "To",
			text(m->recips[i].name), text(m->recips[i].address));
	fprintf(out, "Subject: %s\nFiles: %u\n\n%s\n", text(m->subject), m->file_count, text(m->body));
	for (i = 0; i < m->file_count; i++)
	{
		FILE *in = fopen(text(m->files[i].path_name), "rb");
		char buf[4096];
		size_t n;
		long start;

		if (!in)
		{
			fclose(out);
			free(mail);
			return MAPI_E_ATTACHMENT_NOT_FOUND;
		}
		fprintf(out, "--- attachment: %s\n", text(m->files[i].file_name));
		fflush(out);
		start = (long)size;
		while ((n = fread(buf, 1, sizeof buf, in)) > 0)
			fwrite(buf, 1, n, out);
		fclose(in);
		fflush(out);
		fprintf(out, "\n--- end of attachment (%ld bytes)\n", (long)size - start);
	}
	fputc('\n', out);
	fclose(out);
	out = fopen(mailbox, "ab");
	if (!out || fwrite(mail, 1, size, out) != size)
	{
		if (out)
			fclose(out);
		free(mail);
		return MAPI_E_FAILURE;
	}
	fclose(out);
	free(mail);
	errno = 0;	/* Mono reads errno as the call's last error */
	return SUCCESS_SUCCESS;
}
